/*
 * Sends a push-notification registration to a server as a JSON POST, fire-and-forget, through
 * WebClient.UploadStringAsync. The outcome is only logged, both when the upload finishes and when
 * setup throws synchronously.
 */
using System;
using System.Text;
using Peltadex.Mobile;
using PushNotificationDomainModel;

namespace MobileBullet
{
    public static class PushNotificationRegistrationClient
    {
        private const string PushNotificationRegistrationCommand = "Registration";

        /// <summary>
        /// Shared by every call. e.Error is null on success, so the message then ends after
        /// "finished. ".
        /// </summary>
        private static System.Net.UploadStringCompletedEventHandler uploadCompleted = (s, e) => Log.Info(s, "PushNotificationRegistration DoRegistration web service call finished. " + e.Error);
        public static void DoRegistration(
          string serverUrl,
          string hashkey,
          string oldRegistrationId,
          string newRegistrationId,
          PushNotificationDomainModel.PushProviders provider,
          PushNotificationDomainModel.ApplicationIdentifiers appId)
        {
            try
            {
                // Plain concatenation, so serverUrl must already end with the separator before
                // "Registration".
                string address = serverUrl + PushNotificationRegistrationCommand;
                // ApplicationDeploymentMode is always sent as Release. Enum.GetName returns null
                // for an undefined value, and appending null adds nothing, which gives "" in the
                // JSON.
                StringBuilder stringBuilder = new StringBuilder().Append("{\"Hashkey\":\"").Append(hashkey).Append("\",\n\"OldRegistrationId\":\"").Append(oldRegistrationId).Append("\",\n\"NewRegistrationId\":\"").Append(newRegistrationId).Append("\",\n\"PushProvider\":\"").Append(Enum.GetName(typeof(PushNotificationDomainModel.PushProviders), provider)).Append("\",\n\"ApplicationDeploymentMode\":\"").Append(Enum.GetName(typeof(PushNotificationDomainModel.ApplicationDeploymentModes), PushNotificationDomainModel.ApplicationDeploymentModes.Release)).Append("\",\n\"ApplicationIdentifier\":\"").Append(Enum.GetName(typeof(PushNotificationDomainModel.ApplicationIdentifiers), appId)).Append("\"}");
                
                var client = new System.Net.WebClient();
                client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
                client.Encoding = Encoding.UTF8;
                client.UploadStringCompleted += uploadCompleted;
                client.UploadStringAsync(new Uri(address), "POST", stringBuilder.ToString());
            }
            catch (Exception ex)
            {
                // Catches only failures raised before the upload starts, such as an invalid Uri;
                // failures during the upload reach uploadCompleted instead.
                Log.Exception(null, "Sending the PushNotification Registration to the SyveDor PN server failed.", ex);
            }
        }
    }
}
