/*
 * Lets startup code report progress text: callers subscribe to OnCallback, and each
 * TriggerCallback call wraps the given status string in event args and raises the event.
 */
namespace NorroVio
{
    public class AppStartupCallback
    {
        public class AppStartupCallbackEventArgs : System.EventArgs
        {
            public string strStatus;

            public AppStartupCallbackEventArgs(string pStatus)
            {
                strStatus = pStatus;
            }
        }

        public delegate void AppStartupCallbackEventHandler(object sender, AppStartupCallbackEventArgs e);
        public event AppStartupCallbackEventHandler OnCallback;

        public void TriggerCallback(string pStatus)
        {
            // With no subscriber the call does nothing.
            if (OnCallback != null)
            {
                OnCallback(this, new AppStartupCallbackEventArgs(pStatus));
            }
        }
    }
}
