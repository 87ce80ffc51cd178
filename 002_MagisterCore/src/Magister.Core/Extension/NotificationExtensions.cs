/*
 * Builds a CrossNotification from a push payload dictionary and finds the handler for its type.
 * Payload keys are the names of PushNotificationPropertyName members. Missing or unparsable fields
 * fall back to Onbekend, null, 0 or Guid.Empty instead of throwing.
 * GetNotificationTypeHandlerInstance then resolves an INotificationTypeHandler from
 * DependencyContainer under the name of the notification type.
 */
using Magister.Core.Enums;
using Magister.Core.Notifications;
using System;
using System.Collections.Generic;
using Magister.Api;

namespace Magister.Core.Extension
{
    public static class NotificationExtensions
    {
        public static CrossNotification ToCrossNotification(this IDictionary<string,string> notificationDictionaryPayload)
        {
            // A null or empty payload gives null rather than a notification, so callers must check
            // for null before handling it.
            if (notificationDictionaryPayload == null || notificationDictionaryPayload.Count == 0) return null;

            // Type is parsed case-insensitively. A missing key or unparsable value becomes
            // Onbekend, which later yields no handler.
            if(!notificationDictionaryPayload.ContainsKey(PushNotificationPropertyName.Type.ToString()) || ! System.Enum.TryParse(notificationDictionaryPayload[PushNotificationPropertyName.Type.ToString()],true, out PushNotificationType type))
            {
                type = PushNotificationType.Onbekend;
            }

            // Each optional string field is null when its key is absent. Key matching uses the
            // dictionary's own comparer.
            String navInfo = notificationDictionaryPayload.ContainsKey(PushNotificationPropertyName.NavigationInfo.ToString()) ? notificationDictionaryPayload[PushNotificationPropertyName.NavigationInfo.ToString()] : null;
            String message = notificationDictionaryPayload.ContainsKey(PushNotificationPropertyName.Message.ToString()) ? notificationDictionaryPayload[PushNotificationPropertyName.Message.ToString()] : null;
            String tenantId = notificationDictionaryPayload.ContainsKey(PushNotificationPropertyName.TenantId.ToString()) ? notificationDictionaryPayload[PushNotificationPropertyName.TenantId.ToString()] : null;
            String persoonId = notificationDictionaryPayload.ContainsKey(PushNotificationPropertyName.PersoonId.ToString()) ? notificationDictionaryPayload[PushNotificationPropertyName.PersoonId.ToString()] : null;
            String uuid = notificationDictionaryPayload.ContainsKey(PushNotificationPropertyName.Uuid.ToString()) ? notificationDictionaryPayload[PushNotificationPropertyName.Uuid.ToString()] : null;
            String title = notificationDictionaryPayload.ContainsKey(PushNotificationPropertyName.Title.ToString()) ? notificationDictionaryPayload[PushNotificationPropertyName.Title.ToString()] : null;

            if (!notificationDictionaryPayload.ContainsKey(PushNotificationPropertyName.PersoonType.ToString()) || !System.Enum.TryParse(notificationDictionaryPayload[PushNotificationPropertyName.PersoonType.ToString()], true, out PushNotificationPersoonType persoonType))
            {
                persoonType = PushNotificationPersoonType.Onbekend;
            }

            //Voorkom exceptions, omdat er data kan kommen die wij niet verwachten
            int.TryParse(persoonId, out int intPersoonId);
            // A bad or absent persoonId leaves 0 and a bad uuid leaves Guid.Empty, because
            // TryParse sets its out value to the default on failure.
            Guid.TryParse(uuid, out Guid guidUuId);
            return new CrossNotification(persoonType, type,tenantId,intPersoonId,guidUuId,navInfo, title,message);
        }

        public static INotificationTypeHandler GetNotificationTypeHandlerInstance(this CrossNotification notification)
        {
            // Onbekend has no handler, so null is returned without asking the container.
            if (notification.Type == PushNotificationType.Onbekend) return null;
            string key = notification.Type.ToString();

            // Handlers are looked up with the enum member name as key, so a handler must be
            // registered under exactly that name.
            return DependencyContainer.Instance.Resolve<INotificationTypeHandler>(key);
        }
    }
}
