/*
 * Holds one row of the Notifications table as an editable item. The reader constructor loads each
 * column into private fields, the properties expose them, and GetFieldValues hands the same
 * columns back for CoreSave to write under the iID key. Delete removes the group link rows before
 * the row itself. SwitchType builds an object for another NotificationType through
 * NotificationTypes.New and copies the stored values into it. The limit members turn the stored
 * measure integer into a LimitMeasureValue and compute the start of a look-back window from the
 * current time.
 */
using System;
using System.Linq;
using NorroVio;

namespace DraneRa
{
	/// <summary>
	/// The numbered int, decimal and string slots (iVal, nVal, cVal, mVal) are stored and copied as
	/// they are; this class gives them no meaning of its own.
	/// </summary>
	[Serializable]
    public class Notification : LorsarixDataEditableItem
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Notification class 
        /// Builds Notification object based on record found by selection criteria
        /// </summary>
        /// <param name="dr">DALDataReader from which to read record</param>
        public Notification(DALDataReader dr)
        {
            // With a null reader every field keeps its initializer, so _ID stays 0 and New reports
            // true.
            if (dr != null)
            {
                _ID = dr.GetInt32("iID");
                _Name = dr.GetString("cName");
                // The stored integer is cast straight to the enum without a range check, so an
                // unknown value still loads.
                _Type = (NotificationType) dr.GetInt32("iType");
                _bLimit = dr.GetBoolean("bLimit");
                _iLimitValue = dr.GetInt32("iLimitValue");
                _LimitMeasure = dr.GetInt32("iLimitMeasure");
                _iVal1 = dr.GetInt32("iVal1");
                _iVal2 = dr.GetInt32("iVal2");
                _nVal1 = dr.GetDecimal("nVal1");
                _nVal2 = dr.GetDecimal("nVal2");
                _cVal1 = dr.GetString("cVal1");
                _cVal2 = dr.GetString("cVal2");
                _mVal1 = dr.GetString("mVal1");
                _mVal2 = dr.GetString("mVal2");
            }
        }
        

        #endregion Constructors

        public string TypeName
        {
             get { return NotificationTypes.GetTypeName(_Type); }
        }

        /// <summary>
        /// The base class only throws NotSupportedException, so a sender can come only from a
        /// subclass that overrides this method.
        /// </summary>
        public virtual NotificationSender GetSender(Resource pResource, ResourceTester pResourceTester, Incident pIncident)
        {
            throw new NotSupportedException();
        }

        #region Implementation of LorsarixDataEditableItem

        public override bool New
        {
            // An ID of 0 marks a record that has not been saved yet; Save replaces it with the key
            // it gets back.
            get { return (_ID == 0); }
        }

        public override int KeyValue
        {
            get { return _ID; }
        }

        public int ID
        {
            get { return _ID; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public NotificationType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }
       
        public bool Limit
        {
            get { return _bLimit; }
            set { _bLimit = value; }
        }

        public int LimitValue
        {
            get { return _iLimitValue; }
            set { _iLimitValue = value; }
        }

        public LimitMeasureValue LimitMeasure
        {
            // The measure is kept as the raw stored int and cast on each read, so a stored 2 reads
            // as PerHour.
            get { return (LimitMeasureValue)_LimitMeasure; }
            set { _LimitMeasure = (int) value; }
        }

        public int iVal1
        {
            get { return _iVal1; }
            set { _iVal1 = value; }
        }

        public int iVal2
        {
            get { return _iVal2; }
            set { _iVal2 = value; }
        }

        public decimal nVal1
        {
            get { return _nVal1; }
            set { _nVal1 = value; }
        }

        public decimal nVal2
        {
            get { return _nVal2; }
            set { _nVal2 = value; }
        }

        public string cVal1
        {
            get { return _cVal1; }
            set { _cVal1 = value; }
        }

        public string cVal2
        {
            get { return _cVal2; }
            set { _cVal2 = value; }
        }
        public string mVal1
        {
            get { return _mVal1; }
            set { _mVal1 = value; }
        }

        public string mVal2
        {
            get { return _mVal2; }
            set { _mVal2 = value; }
        }

        public override void GetFieldValues(DataFieldList pFieldValues)
        {
            // Column names here must match the ones the reader constructor reads. iID is left out
            // because CoreSave is given the key column and value separately.
            pFieldValues.Add("cName", _Name);
            pFieldValues.Add("iType", (int)_Type);
            pFieldValues.Add("bLimit", _bLimit);
            pFieldValues.Add("iLimitValue", _iLimitValue);
            pFieldValues.Add("iLimitMeasure", _LimitMeasure);
            pFieldValues.Add("iVal1", _iVal1);
            pFieldValues.Add("iVal2", _iVal2);
            pFieldValues.Add("nVal1", _nVal1);
            pFieldValues.Add("nVal2", _nVal2);
            pFieldValues.Add("cVal1", _cVal1);
            pFieldValues.Add("cVal2", _cVal2);
            pFieldValues.Add("mVal1", _mVal1);
            pFieldValues.Add("mVal2", _mVal2);
        }

        public override void Save()
        {
            // The key CoreSave returns is kept, so New, KeyValue and later saves all use it.
            _ID = CoreSave("Notifications", "iID", _ID);
        }

        public override void Delete()
        {
            // Link rows that point at this ID in NotificationGroup2Notifications are removed
            // before the notification row, so none is left pointing at a missing record.
            CoreDelete("NotificationGroup2Notifications", "iNotificationID", _ID);
            CoreDelete("Notifications", "iID", _ID);
        }

        #endregion Implementation of LorsarixDataEditableItem

        public Notification SwitchType(NotificationType pType)
        {
            // The new object comes from NotificationTypes.New, so its type is whatever that
            // factory sets for pType. The following lines copy the ID and stored values over to
            // it.
            Notification newobj = NotificationTypes.New(pType);
            newobj._ID = this._ID;
            newobj._Name = this._Name;
            newobj._bLimit = this._bLimit;
            newobj._iLimitValue = this._iLimitValue;
            newobj._LimitMeasure = this._LimitMeasure;
            newobj._cVal1 = this._cVal1;
            newobj._iVal1 = this._iVal1;
            newobj._iVal2 = this._iVal2;
            newobj._nVal1 = this._nVal1;
            newobj._nVal2 = this._nVal2;
            newobj._cVal1 = this._cVal1;
            newobj._cVal2 = this._cVal2;
            newobj._mVal1 = this._mVal1;
            newobj._mVal2 = this._mVal2;
            return newobj;
        }

        #region Notification Limits

        /// <summary>
        /// Members take their default values 0 to 5 in this order, and that number is what is saved
        /// in iLimitMeasure. Reordering or inserting members changes how existing rows read.
        /// </summary>
        public enum LimitMeasureValue
        {
            PerSecond,
            PerMinute,
            PerHour,
            PerDay,
            PerWeek,
            PerMonth,
        }

        public static string GetLimitMeasureName(LimitMeasureValue pLimitMeasureValue)
        {
            switch (pLimitMeasureValue)
            {
                case LimitMeasureValue.PerSecond: return "Per Second";
                case LimitMeasureValue.PerMinute: return "Per Minute";
                case LimitMeasureValue.PerHour:   return "Per Hour";
                case LimitMeasureValue.PerDay:    return "Per Day";
                case LimitMeasureValue.PerWeek:   return "Per Week";
                case LimitMeasureValue.PerMonth:  return "Per Month";
            }
            // A measure outside the six named members, such as an unknown int read from the
            // database, gives an empty name.
            return "";
        }
        
        public DateTime GetLimitBeginDate()
        {
            // The window ends now and reaches back from it. For example, with LimitMeasure
            // PerMinute and LimitValue 30 it starts 30 minutes before the call.
            var begindatetime = DateTime.Now;
            switch (LimitMeasure)
            {
                case LimitMeasureValue.PerSecond:
                    // For the second, minute and hour measures, LimitValue is negated so the
                    // window reaches back that many units.
                    begindatetime = begindatetime.AddSeconds(-LimitValue);
                    break;
                case LimitMeasureValue.PerMinute:
                    begindatetime = begindatetime.AddMinutes(-LimitValue);
                    break;
                case LimitMeasureValue.PerHour:
                    begindatetime = begindatetime.AddHours(-LimitValue);
                    break;
                case LimitMeasureValue.PerDay:
                    begindatetime = begindatetime.AddDays(-1);
                    break;
                case LimitMeasureValue.PerWeek:
                    begindatetime = begindatetime.AddDays(-7);
                    break;
                case LimitMeasureValue.PerMonth:
                    begindatetime = begindatetime.AddMonths(-1);
                    break;
            }
            return begindatetime;
        }

        #endregion Notification Limits

        public static Notification GetByID(int pID)
        {
            // Loads the row with this key from Notifications through the application instance's
            // db, returned as a Notification.
            return GetByIDCore<Notification>(LorsarixApp.GetInstance(null).db, "Notifications", pID);
        }
        #region Member Data

        /// <summary>
        /// The initial values are what a record read from a null reader keeps, and a new record
        /// starts with them.
        /// </summary>
        private int _ID = 0;
        private string _Name = "";
        private NotificationType _Type;
        private bool _bLimit =  false;
        private int _iLimitValue = 0;
        private int _LimitMeasure = 0;
        private int _iVal1 = 0;
        private int _iVal2 = 0;
        private decimal _nVal1 = 0;
        private decimal _nVal2 = 0;
        private string _cVal1 = "";
        private string _cVal2 = "";
        private string _mVal1 = "";
        private string _mVal2 = "";

        #endregion Member Data

    }
}
