/*
 * Holds the data of one push notification as the handlers read it. Type and PersoonType drive
 * validation, TenantId, Uuid and PersonId identify the account, and NavigationInfo holds the
 * navigation target as text, which the Bericht handler parses as a message id.
 */
using Magister.Core.Enums;
using System;

namespace Magister.Core.Notifications
{
    public class CrossNotification
    {
        public int Id { get; set; }
        public PushNotificationPersoonType PersoonType { get; set; }
        public PushNotificationType Type { get; set; }
        public String TenantId { get; set; }
        public int PersonId { get; set; }
        public Guid Uuid { get; set; }
        public String Title { get; set; }
        public String Message { get; set; }
        public String NavigationInfo { get; set; }

        public CrossNotification()
        {
        }

        /// <summary>
        /// Id is not set here and stays 0.
        /// </summary>
        public CrossNotification(PushNotificationPersoonType persoonType, PushNotificationType type, string tenantId, int personId, Guid uuid, string navigationInfo, string title, string message)
        {
            PersoonType = persoonType;
            Type = type;
            TenantId = tenantId;
            PersonId = personId;
            Uuid = uuid;
            NavigationInfo = navigationInfo;
            Message = message;
            Title = title;
        }
    }
}
