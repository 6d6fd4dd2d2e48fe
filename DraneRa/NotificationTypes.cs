namespace DraneRa
{
    /// <summary>
    /// The kinds of notification; stored as integers in Notifications.iType.
    /// </summary>
    public enum NotificationType
    {
        Email,
        EventLog,
    }

    public static class NotificationTypes
    {
        public static string GetTypeName(NotificationType pType)
        {
            switch (pType)
            {
                case NotificationType.Email: return "E-mail";
                case NotificationType.EventLog: return "Event Log";
            }
            return "";
        }

        /// <summary>
        /// A new, unsaved notification of that type.
        /// </summary>
        public static Notification New(NotificationType pType)
        {
            return new Notification(null) { Type = pType };
        }
    }

    /// <summary>
    /// Sends one notification about one incident; each notification type gives its own.
    /// </summary>
    public class NotificationSender
    {
    }

    /// <summary>
    /// A failure of a resource that notifications and actions are about.
    /// </summary>
    public class Incident
    {
    }
}
