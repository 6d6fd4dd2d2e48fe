using System;
using NorroVio;

namespace DraneRa
{
    public class ResourceList : DataEditableItemList<Resource>
    {
        /// <summary>
        /// The resources never checked, or whose check interval has passed since their last
        /// check, each as an object of its own kind.
        /// </summary>
        public static ResourceList GetResourcesThatNeedToBeChecked()
        {
            ResourceList theList = new ResourceList();
            using (DALConnection conn = LorsarixApp.GetInstance().db.ConnectDB())
            {
                using (DALCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT * FROM Resources";
                    using (DALDataReader rs = cmd.ExecuteReader())
                    {
                        while (rs.Read())
                        {
                            Resource theResource = Resource.FromReader(rs);
                            if (DateTime.MinValue == theResource.LastCheck || theResource.LastCheck.AddSeconds(theResource.CheckInterval) <= DateTime.Now)
                            {
                                theList.Add(theResource);
                            }
                        }
                    }
                }
            }
            return theList;
        }
    }
}
