/*
 * Each public method checks one Xamarin.Essentials permission through the shared Request helper.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Booking_Delivery_App.Helper
{
    // asks the phone for the permissions the camera and the gallery need
    public static class GlobleFunction
    {
        public static Task<bool> GetCameraPermission()
        {
            return Request<Permissions.Camera>();
        }

        public static Task<bool> GetStorageReadPermission()
        {
            return Request<Permissions.StorageRead>();
        }

        public static Task<bool> GetStorageWritePermission()
        {
            return Request<Permissions.StorageWrite>();
        }

        /// <summary>
        /// Checks first and asks the user only when the permission is not yet granted. The result
        /// is true only if the final status is Granted.
        /// </summary>
        private static async Task<bool> Request<T>() where T : Permissions.BasePermission, new()
        {
            var status = await Permissions.CheckStatusAsync<T>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<T>();
            }
            return status == PermissionStatus.Granted;
        }
    }
}
