using System;
using NorroVio;

namespace DraneRa
{
    /// <summary>
    /// The kinds of resource; stored as integers in Resources.iType.
    /// </summary>
    public enum ResourceType
    {
        TCPSocket,
        Service,
    }

    public enum ResourceState
    {
        Success,
        Failure,
        lorsarixFailure,
    }

    [Serializable]
    public class ResourceCheckResult
    {
        public ResourceState State = ResourceState.Success;
        /// <summary>
        /// What the check measured, such as the response time in milliseconds.
        /// </summary>
        public double dData = 0;
        public string strInteractiveText = "";
        public string strError = "";
    }

    /// <summary>
    /// A monitored resource, checked every CheckInterval seconds. The iVal, cVal and mVal slots are
    /// generic, and each resource kind gives them its own meaning.
    /// </summary>
    [Serializable]
    public class Resource : LorsarixDataEditableItem
    {
        protected int _ID = 0;
        protected string _Name = "";
        protected ResourceType _Type;
        protected int _CheckInterval = 300;
        protected DateTime _LastCheck = DateTime.MinValue;
        protected ResourceState _State = ResourceState.Success;
        protected int _iVal1 = 0;
        protected int _iVal2 = 0;
        protected int _iVal3 = 0;
        protected string _cVal1 = "";
        protected string _cVal2 = "";
        protected string _mVal1 = "";

        public Resource(ResourceType pType)
        {
            _Type = pType;
        }

        public Resource(DALDataReader dr)
        {
            _ID = dr.GetInt32("iID");
            _Name = dr.GetString("cName");
            _Type = (ResourceType)dr.GetInt32("iType");
            _CheckInterval = dr.GetInt32("iCheckInterval");
            _LastCheck = dr.GetDateTime("dLastCheck");
            _State = (ResourceState)dr.GetInt32("iState");
            _iVal1 = dr.GetInt32("iVal1");
            _iVal2 = dr.GetInt32("iVal2");
            _iVal3 = dr.GetInt32("iVal3");
            _cVal1 = dr.GetString("cVal1");
            _cVal2 = dr.GetString("cVal2");
            _mVal1 = dr.GetString("mVal1");
        }

        /// <summary>
        /// The resource of the reader's row, as an object of its own kind.
        /// </summary>
        public static Resource FromReader(DALDataReader dr)
        {
            switch ((ResourceType)dr.GetInt32("iType"))
            {
                case ResourceType.TCPSocket: return new ResourceTCPSocket(dr);
                case ResourceType.Service: return new ResourceService(dr);
            }
            return new Resource(dr);
        }

        public int ID { get { return _ID; } }
        public ResourceType Type { get { return _Type; } }
        public override bool New { get { return _ID == 0; } }
        public override int KeyValue { get { return _ID; } }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public int CheckInterval
        {
            get { return _CheckInterval; }
            set { _CheckInterval = value; }
        }

        public DateTime LastCheck
        {
            get { return _LastCheck; }
            internal set { _LastCheck = value; }
        }

        public ResourceState State
        {
            get { return _State; }
            internal set { _State = value; }
        }

        /// <summary>
        /// The tester of this resource's kind.
        /// </summary>
        public virtual ResourceTester GetTester()
        {
            throw new NotSupportedException("No tester for resource type " + _Type);
        }

        public override void GetFieldValues(DataFieldList pFieldValues)
        {
            pFieldValues.Add("cName", _Name);
            pFieldValues.Add("iType", (int)_Type);
            pFieldValues.Add("iCheckInterval", _CheckInterval);
            pFieldValues.Add("dLastCheck", DateTime.MinValue == _LastCheck ? (object)DBNull.Value : _LastCheck);
            pFieldValues.Add("iState", (int)_State);
            pFieldValues.Add("iVal1", _iVal1);
            pFieldValues.Add("iVal2", _iVal2);
            pFieldValues.Add("iVal3", _iVal3);
            pFieldValues.Add("cVal1", _cVal1);
            pFieldValues.Add("cVal2", _cVal2);
            pFieldValues.Add("mVal1", _mVal1);
        }

        public override void Save()
        {
            _ID = CoreSave("Resources", "iID", _ID);
        }

        public override void Delete()
        {
            CoreDelete("ResourceHistory", "iResourceID", _ID);
            CoreDelete("Resources", "iID", _ID);
        }
    }
}
