using System;
using NorroVio;

namespace DraneRa
{
    /// <summary>
    /// Checks one resource. A test by the polling engine (not interactive) records its result: the
    /// resource's state and last-check time, and a row of check history. An interactive test (the
    /// GUI's Test button) records nothing.
    /// </summary>
    public abstract class ResourceTester
    {
        protected Resource _Resource;

        protected ResourceTester(Resource pResource)
        {
            _Resource = pResource;
        }

        protected abstract ResourceCheckResult CoreTest();

        public ResourceCheckResult Test(bool pInteractive)
        {
            ResourceCheckResult theResult = CoreTest();
            if (!pInteractive)
            {
                Record(theResult);
            }
            return theResult;
        }

        private void Record(ResourceCheckResult pResult)
        {
            _Resource.State = pResult.State;
            _Resource.LastCheck = DateTime.Now;
            using (DALConnection conn = _Resource.GetDB().ConnectDB())
            {
                using (DALCommand cmd = conn.CreateCommand())
                {
                    cmd.AddParamWithValue("@iResourceID", _Resource.ID);
                    cmd.AddParamWithValue("@iState", (int)pResult.State);
                    cmd.AddParamWithValue("@dCheck", _Resource.LastCheck);
                    cmd.CommandText = "UPDATE Resources SET iState=@iState, dLastCheck=@dCheck WHERE iID=@iResourceID";
                    cmd.ExecuteNonQuery();

                    cmd.AddParamWithValue("@nData", pResult.dData);
                    cmd.AddParamWithValue("@cError", pResult.strError);
                    cmd.CommandText = "INSERT INTO ResourceHistory (iResourceID, dCheck, iState, nData, cError) VALUES(@iResourceID, @dCheck, @iState, @nData, @cError)";
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
