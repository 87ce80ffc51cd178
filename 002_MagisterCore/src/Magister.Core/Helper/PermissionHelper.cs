/*
 * Checks a device permission and requests it when it is not yet granted. Before requesting, it
 * shows an explaining alert when the platform asks for a rationale. Only the phone permission has
 * its own alert text; other permissions get no specific title or message.
 */
using Magister.Core.Interfaces;
using Magister.Core.Resource;
using Plugin.Permissions.Abstractions;
using System;
using System.Threading.Tasks;

namespace Magister.Core.Helper
{
    public static class PermissionHelper
    {
        public static async Task<bool> CheckAndAskDevicePermissionAsync(Permission permission, IPermissions permissions, IDialogService dialogService)
        {
            // Both services are required, and null throws before any permission check.
            if (permissions == null)
            {
                throw new ArgumentNullException();
            }

            if (dialogService == null)
            {
                throw new ArgumentNullException();
            }

            // An already granted permission returns true at once, with no alert and no request.
            if (await permissions.CheckPermissionStatusAsync(permission) != PermissionStatus.Granted)
            {
                if (await permissions.ShouldShowRequestPermissionRationaleAsync(permission))
                {
                    await dialogService.ShowAlertAsync(AlertTitle(permission), AlertMessage(permission));
                }

                // The request returns a status for each permission, and only the entry for the
                // requested permission is read.
                PermissionStatus permissionStatus = (await permissions.RequestPermissionsAsync(permission))[permission];

                if (permissionStatus != PermissionStatus.Granted)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Chosen by permission; phone is the only case with its own resource string.
        /// </summary>
        private static string AlertTitle(Permission permission)
        {
            if (permission == Permission.Phone)
            {
                return ViewModelResourceStrings.DIALOG_TITLE_ACCESS;
            }
            else
            {
                return "";
            }
        }

        private static string AlertMessage(Permission permission)
        {
            if (permission == Permission.Phone)
            {
                return ViewModelResourceStrings.PERMISSION_PHONE_MESSAGE;
            }
            else
            {
                return "";
            }
        }
    }
}
