/*
 * Wraps the device's HTTP API with RestSharp: every call builds a new RestClient on BaseUriString,
 * or on DefaultUriString while that is null, and sends credentials made of a fixed user name and
 * the shared Password. Synchronous helpers write into a caller-supplied ApiResult: they reset it
 * first, then on HTTP 200 set Success, usually with the body in Content, and otherwise put an
 * error text in Msg. Asynchronous helpers build an ApiEventArgs and pass it to an ApiDelegate. The
 * public methods differ only in endpoint path, verb, body and timeout.
 */
using System;
using Quobject.SocketIoClientDotNet.Client;
using Quobject.EngineIoClientDotNet.Modules;
using RestSharp;
using System.Net;
using Newtonsoft.Json.Linq;

namespace QuadaVel.ProPlusUpdater.Class
{
    public class InteractionAPIs
    {
        /// <summary>
        /// Used whenever BaseUriString is null.
        /// </summary>
        static string _defaultUriString = "http://192.168.9.67";
        public static string DefaultUriString
        {
            get
            {
                return _defaultUriString;
            }
            private set
            {
                _defaultUriString = value;
            }
        }

        /// <summary>
        /// Null means DefaultUriString is used; setting it redirects every later request, and any
        /// Socket.IO client created afterwards, to another device.
        /// </summary>
        public static string BaseUriString = null;

        /// <summary>
        /// Sent as the password in the credentials of every request; empty until a caller sets it.
        /// </summary>
        public static string Password = "";

        /// <summary>
        /// GetResultMsg writes Msg through this interface, so it serves both ApiResult and
        /// ApiEventArgs.
        /// </summary>
        public interface IApiResult
        {
            bool Success { get; set; }
            string Content { get; set; }
            string Msg { get; set; }
            JObject Object { get; }
            JArray Array { get; }
        }

        public class ApiResult : InteractionAPIs.IApiResult
        {
            public bool Success { get; set; }
            public string Content { get; set; }
            public string Msg { get; set; }
            public JObject Object
            {
                // Parsed from Content on every read, so repeated reads parse again; a body that is
                // not a JSON object, including the empty default, gives null instead of throwing.
                get
                {
                    try { return JObject.Parse(Content); } catch { }
                    return null;
                }
            }
            public JArray Array
            {
                // Same as Object, but for a body that is a JSON array.
                get
                {
                    try { return JArray.Parse(Content); } catch { }
                    return null;
                }
            }
            public ApiResult()
            {
                // Starts as a failure with empty text, so a result no request has filled reads as
                // unsuccessful.
                this.Success = false;
                this.Content = "";
                this.Msg = "";
            }
        }

        /// <summary>
        /// Result handed to ApiDelegate handlers; Command records which endpoint produced it, and
        /// the async helpers set it to the api path.
        /// </summary>
        public class ApiEventArgs : ApiResult
        {
            public string Command { get; private set; }
            public string Parameter { get; private set; }
            public string Value { get; private set; }

            public ApiEventArgs(string command) : base()
            {
                this.Command = command;
                this.Parameter = null;
                this.Value = null;
            }

            public ApiEventArgs(string command, string parameter) : base()
            {
                this.Command = command;
                this.Parameter = parameter;
                this.Value = null;
            }

            public ApiEventArgs(string command, string parameter, string value) : base()
            {
                this.Command = command;
                this.Parameter = parameter;
                this.Value = value;
            }
        }
        public delegate void ApiDelegate(ApiEventArgs args);

        // 获取CamFi版本信息
        public static void GetQuadaVelVersionSync(ApiResult result)
        {
            // Reads of info, mac, network and vh use a short 3 s timeout.
            GetSync("info", result, 3000);
        }

        // 获取MAC地址
        public static void GetMacAddressSync(ApiResult result)
        {
            GetSync("mac", result, 3000);
        }

        // 获取无线网络信息
        public static void GetWifiInfoSync(ApiResult result)
        {
            GetSync("network", result, 3000);
        }
        //==========================================================================================
        // 获取虚拟服务器状态
        public static void GetQuadaVelVHStateSync(ApiResult result)
        {
            GetSync("vh", result, 3000);
        }

        // 检查注册码是否正确
        public static void PostCheckVHRegCode(string regCode, ApiResult result)
        {
            // The JSON body is assembled by concatenation, e.g. ABC gives {"regcode":"ABC"}.
            string body = "{\"regcode\":\"" + regCode + "\"}";
            PostSync("vh/reg", body, result);
        }

        // 设置虚拟服务器注册码
        public static void PostSetVHRegCode(string regCode, ApiResult result)
        {
            string body = "{\"regcode\":\"" + regCode + "\"}";
            PostSync("vh/register", body, result);
        }

        // 启动虚拟服务器
        public static void PostVHStart(ApiResult result)
        {
            // Empty body; PostSync still attaches it as an application/json request body.
            PostSync("vh/start", "", result);
        }

        // 关闭虚拟服务器
        public static void PostVHStop(ApiResult result)
        {
            PostSync("vh/stop", "", result);
        }

        //==========================================================================================
        public static void GetCameraModeSync(ApiResult result)
        {
            GetSync("camera", result, 5000);
        }
        /// <summary>
        /// Camera mode allows 5 s; network mode, Wi-Fi scan, channel list and LAN config allow 30
        /// s.
        /// </summary>
        public static void GetNetworkMode(ApiResult result)
        {
            GetSync("networkmode", result, 30000);
        }

        public static void GetWifiListSync(ApiResult result)
        {
            GetSync("iwlist", result, 30000);
        }

        public static void UpgradeFirmwareSync(string filename, string hashstr, ApiResult result)
        {
            var client = new RestClient(BaseUriString == null ? DefaultUriString : BaseUriString);
            // A blocking alternative to DeviceManage.UpgradeFirmware in which RestSharp builds the
            // multipart body from the file and the digest field. PreAuthenticate sends credentials
            // with the first request instead of waiting for a challenge. No timeout is set, and
            // only Success and Msg are filled; the reply body is not stored.
            client.PreAuthenticate = true;
            var request = new RestRequest("upgradepro", Method.POST);
            request.AddFile("files", filename);
            request.AddParameter("digest", hashstr, ParameterType.GetOrPost);
            request.Credentials = new System.Net.NetworkCredential("QuadaVel", InteractionAPIs.Password);
            var res = client.Execute(request);
            if (result != null)
            {
                result.Success = false;
                result.Content = "";
                result.Msg = "";
                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    result.Success = true;
                }
                else
                {
                    GetResultMsg(res, result);
                }
            }
        }

        public static void UpgradeVHServerSync(string filename, ApiResult result)
        {
            var client = new RestClient(BaseUriString == null ? DefaultUriString : BaseUriString);
            // Same flow as UpgradeFirmwareSync, with the file under vh and no digest field.
            client.PreAuthenticate = true;
            var request = new RestRequest("vh/install", Method.POST);
            request.AddFile("vh", filename);
            request.Credentials = new System.Net.NetworkCredential("QuadaVel", InteractionAPIs.Password);
            var res = client.Execute(request);
            if (result != null)
            {
                result.Success = false;
                result.Content = "";
                result.Msg = "";
                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    result.Success = true;
                }
                else
                {
                    GetResultMsg(res, result);
                }
            }
        }

        public static void GetChannelListSync(ApiResult result)
        {
            GetSync("channellist", result, 30000);
        }

        public static void GetLanInfoSync(ApiResult result)
        {
            GetSync("lanconfig", result, 30000);
        }

        static void GetSync(string api, ApiResult result, int timeout = 30000)
        {
            // Shared by the GET readers; timeout is in milliseconds and defaults to 30 000.
            var client = new RestClient(BaseUriString == null ? DefaultUriString : BaseUriString);
            var request = new RestRequest(api);
            request.Credentials = new System.Net.NetworkCredential("QuadaVel", InteractionAPIs.Password);
            request.Timeout = timeout;
            var res = client.Get(request);
            // A null result still sends the request but discards the reply. Fields are reset
            // before filling so a reused ApiResult keeps no earlier body.
            if (result != null)
            {
                result.Success = false;
                result.Content = "";
                result.Msg = "";
                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Only 200 counts as success; any other code, including other 2xx codes, goes
                    // to GetResultMsg.
                    result.Content = res.Content;
                    result.Success = true;
                }
                else
                {
                    GetResultMsg(res, result);
                }
            }
        }

        static void PostSync(string api, string body, ApiResult result)
        {
            // Like GetSync, but POSTs body as application/json with a fixed 30 s timeout.
            var client = new RestClient(BaseUriString == null ? DefaultUriString : BaseUriString);
            var request = new RestRequest(api);
            request.Credentials = new System.Net.NetworkCredential("QuadaVel", InteractionAPIs.Password);
            request.Timeout = 30000;
            request.AddParameter("application/json", body, ParameterType.RequestBody);
            var res = client.Post(request);
            if (result != null)
            {
                result.Success = false;
                result.Content = "";
                result.Msg = "";
                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    result.Content = res.Content;
                    result.Success = true;
                }
                else
                {
                    GetResultMsg(res, result);
                }
            }

        }

        static void PutSync(string api, string body, ApiResult result)
        {
            var client = new RestClient(BaseUriString == null ? DefaultUriString : BaseUriString);
            var request = new RestRequest(api);
            request.Credentials = new System.Net.NetworkCredential("QuadaVel", InteractionAPIs.Password);
            request.Timeout = 30000;
            request.AddParameter("application/json", body, ParameterType.RequestBody);
            var res = client.Put(request);
            if (result != null)
            {
                result.Success = false;
                result.Content = "";
                result.Msg = "";
                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // On success the reply body is not copied, so Content stays empty and Object
                    // reads null.
                    result.Success = true;
                }
                else
                {
                    GetResultMsg(res, result);
                }
            }
        }

        static void GetAsync(string api, ApiDelegate handler)
        {
            var client = new RestClient(BaseUriString == null ? DefaultUriString : BaseUriString);
            var request = new RestRequest(api, Method.GET);
            request.Credentials = new System.Net.NetworkCredential("QuadaVel", InteractionAPIs.Password);
            // Returns at once; when the response arrives the callback builds an ApiEventArgs for
            // api and calls handler. With a null handler the response is dropped, and no timeout
            // is set, so RestSharp's default applies.
            client.ExecuteAsync(request, (response) =>
            {
                if (handler != null)
                {
                    var args = new ApiEventArgs(api);
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        args.Content = response.Content;
                        args.Success = true;
                    }
                    else
                    {
                        GetResultMsg(response, args);
                    }
                    handler(args);
                }
            });
        }

        static void PostAsync(string api, string body, ApiDelegate handler)
        {
            var client = new RestClient(BaseUriString == null ? DefaultUriString : BaseUriString);
            var request = new RestRequest(api, Method.POST);
            // A null body sends no request body at all.
            if (body != null)
            {
                request.AddParameter("application/json", body, ParameterType.RequestBody);
            }
            request.Credentials = new System.Net.NetworkCredential("QuadaVel", InteractionAPIs.Password);
            client.ExecuteAsync(request, (response) =>
            {
                if (handler != null)
                {
                    var args = new ApiEventArgs(api);
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // Only Success is set, so args.Content stays empty even on 200.
                        args.Success = true;
                    }
                    else
                    {
                        GetResultMsg(response, args);
                    }
                    handler(args);
                }
            });
        }

        static void GetResultMsg(IRestResponse res, IApiResult args)
        {
            // Picks the error text: for a 500, the JSON message field, or the raw body when that
            // body is not JSON or lacks the field; otherwise StatusDescription, then ErrorMessage.
            // Any exception is swallowed, leaving Msg as it was.
            try
            {
                if (res.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                {
                    try
                    {
                        JObject o = JObject.Parse(res.Content);
                        args.Msg = o["message"].ToString();
                    }
                    catch
                    {
                        args.Msg = res.Content;
                    }
                }
                else if (res.StatusDescription != null)
                {
                    args.Msg = res.StatusDescription;
                }
                else if (res.ErrorMessage != null)
                {
                    args.Msg = res.ErrorMessage;
                }
            }
            catch { }
        }
    }
}
