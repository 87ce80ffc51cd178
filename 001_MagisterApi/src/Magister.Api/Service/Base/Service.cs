/*
 * Generic service base that mirrors the device's connectivity from the Connectivity plugin and
 * re-raises changes as its own event. The constructor reads the current state and then subscribes
 * to the plugin. The handler updates IsConnected and fires OnConnectionChanged only when the
 * reported state differs. A static helper parses forbidden-response bodies and falls back to an
 * empty DTO.
 */
using System;
using System.Net.Http;
using Magister.Api.Enum;
using Magister.Api.Service.Dto;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace Magister.Api.Service.Base
{
    public class Service<T> where T : class
    {
        public delegate void ConnectionEventHandler(object sender, ConnectivityEventArgs e);

        public Service()
        {
            IsConnected = CrossConnectivity.Current.IsConnected;
            CrossConnectivity.Current.ConnectivityChanged += CrossConnectivity_Current_ConnectivityChanged;
        }

        public bool IsConnected { get; set; }

        public event ConnectionEventHandler OnConnectionChanged;

        private void CrossConnectivity_Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Skips repeated notifications, so two true reports in a row raise the event only
            // once.
            if (IsConnected != e.IsConnected)
            {
                IsConnected = e.IsConnected;
                OnConnectionChanged?.Invoke(this, new ConnectivityEventArgs
                {
                    IsConnected = e.IsConnected
                });
            }
        }

        public static ForbiddenResultDto GetForbiddenResultDto(string content)
        {
            try
            {
                return JsonConvert.DeserializeObject<ForbiddenResultDto>(content);
            }
            catch (Exception)
            {
                // Any deserialization error, such as malformed JSON, yields an empty DTO instead
                // of throwing.
                return new ForbiddenResultDto();
            }
        }
    }
}
