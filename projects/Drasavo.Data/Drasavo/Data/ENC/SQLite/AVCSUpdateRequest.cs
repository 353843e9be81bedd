using Drasavo.Data.General;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Drasavo.Data.ENC.SQLite
{
    /// <summary>
    /// Data for a chart update request; the trailing comments give each field as required or
    /// optional, with a default or legacy name in brackets.
    /// </summary>
    public class AVCSUpdateRequest
    {
        public string SystemId { get; set; }
        public string EmailAddress { get; set; }// required	("mailaddress")
        public double MaxEmailSizeMb { get; set; }// required	("")
        public int MaxEmailPacketCount { get; set; }// optional
        public string PermittedAVCList { get; set; }// required	("AVCList")
        public string OnBoardAVCSFileList { get; set; }// optional	("FileList")	//list of existing files for delta update	
        public string Order { get; set; }// optional (""), [MAIL|USB|AMC] - default is mail, USB or AMC are download and save, no emailing.
        public bool IncludeWeather { get; set; }// optional (False) - include meteorological files or not
        public bool IncludePiracy { get; set; }// optional (False) - include piracy files or not
        public bool IncludeNavWarnigs { get; set; }// optional (False) - include navigational warning files or not
        public bool IncludeDrillingRigs { get; set; }// optional (False) - include drilling rigs files or not
        public bool includePRIRORIOCatalogues { get; set; }// optional (False) - include PRIRORIO catalogues or not
        public string WeatherFileName { get; set; }// optional	("weatherFileName")
        public string VersionNumber { get; set; }
        public string InstallPath { get; set; }

        public Dictionary<string, string> Payload { get; set; }

        public void AddPayload(string key, string value)
        {
            if (this.Payload == null)
                this.Payload = new Dictionary<string, string>();
            // Values are stored as UTF-8 Base64; Add throws if the key already exists.
            this.Payload.Add(key, Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value)));
        }

        public string DecodePayload(string key)
        {
            // A missing key or null Payload returns an empty string rather than throwing.
            if (this.Payload != null && this.Payload.ContainsKey(key))
            {
                var bytes = Convert.FromBase64String(this.Payload[key]);
                return System.Text.Encoding.UTF8.GetString(bytes);
            }
            else
            {
                return "";
            }
        }

        public static AVCSUpdateRequest DeSerialise(string json)
        {
            AVCSUpdateRequest request = null;
            try
            {
                // Invalid JSON is logged and null is returned, so callers must check for null.
                request = (AVCSUpdateRequest)JsonConvert.DeserializeObject(json, typeof(AVCSUpdateRequest));
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return request;
        }
    }
}
