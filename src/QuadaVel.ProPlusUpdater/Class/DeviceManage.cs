/*
 * Holds the updater's view of one device: fixed target values for the firmware and virtual-server
 * packages in a resources folder, and fields read back from the device over HTTP through
 * InteractionAPIs. GetInfo, GetSSID and GetMac fill the device fields, CompareVersion checks the
 * version read back against the target, and the two upgrade methods post a hand-built multipart
 * package through their own WebClient. All state is static, so every caller shares the same values
 * and the same lazily created Socket.IO and WebClient instances. Each WebClient property must be
 * read before its upgrade call, because the upgrade methods use the backing field directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using QuadaVel.ProPlusUpdater.Model;
using Quobject.SocketIoClientDotNet.Client;
using Newtonsoft.Json.Linq;

namespace QuadaVel.ProPlusUpdater.Class
{
    public static class DeviceManage
    {
        // 引用的资源文件路径
        static string _resourcesPath = Path.Combine(new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.FullName, "Resources");
        public static string ResourcesPath
        {
            get
            {
                return _resourcesPath;
            }
            private set
            {
                _resourcesPath = value;
            }
        }
        // 目标固件.bin文件
        static string _fwFile = Path.Combine(ResourcesPath, "pro.bin");
        public static string FwFile
        {
            get
            {
                return _fwFile;
            }
            private set
            {
                _fwFile = value;
            }
        }
        // 目标固件版本
        static string _fwVersion = "6.3.30.267";
        public static string FwVersion
        {
            get
            {
                return _fwVersion;
            }
            private set
            {
                _fwVersion = value;
            }
        }
        // 目标固件版本Hash值
        static string _fwHash = "b2f1fb757e8166ee71b8075f04a6790e61d91b8224b8f161835c70b320064f909369e99fa23b56ee901fd0f6aa6d88e6b994503473df60bf0016950679be2cc4bbfbe4443cededaef61c883d389299c79a22d54d64c2290daba100c6eb2d4fab13c0be942ac9e23e89dd317a6f9c91c7e0e41828463d566a4c9d7e3c4fecbcfe";
        public static string FwHash
        {
            get
            {
                return _fwHash;
            }
            private set
            {
                _fwHash = value;
            }
        }
        // 目标虚拟服务器文件
        static string _vhFile = Path.Combine(ResourcesPath, "vhserver");
        public static string VhFile
        {
            get
            {
                return _vhFile;
            }
            private set
            {
                _vhFile = value;
            }
        }
        // 从相机获取的SSID
        static string _ssid = "";
        public static string Ssid
        {
            get
            {
                return _ssid;
            }
            private set
            {
                _ssid = value;
            }
        }
        // 从相机获取的MAC地址
        static string _macAddress = "";
        public static string MacAddress
        {
            get
            {
                return _macAddress;
            }
            private set
            {
                _macAddress = value;
            }
        }
        // 从相机获取的固件版本
        static string _version = "";
        public static string Version
        {
            get
            {
                return _version;
            }
            private set
            {
                _version = value;
            }
        }
        // 从相机获取的区域标识
        static string _region = "";
        public static string Region
        {
            get
            {
                return _region;
            }
            private set
            {
                _region = value;
            }
        }
        // 从相机获取的序列号
        static string _serial = "";
        public static string Serial
        {
            get
            {
                return _serial;
            }
            private set
            {
                _serial = value;
            }
        }
        // 从相机获取的类型
        static string _type = "";
        public static string Type
        {
            get
            {
                return _type;
            }
            private set
            {
                _type = value;
            }
        }
        // 从相机获取的子类型
        static string _subType = "";
        public static string SubType
        {
            get
            {
                return _subType;
            }
            private set
            {
                _subType = value;
            }
        }

        //==========================================================================================

        public static void Init()
        {
            // Clears only the values read from the device; the target paths, version and digest
            // keep their fixed values. A later GetInfo, GetSSID or GetMac fills them again.
            _ssid = "";
            _macAddress = "";
            _version = "";
            _region = "";
            _serial = "";
            _type = "";
            _subType = "";
        }

        //==========================================================================================

        static Socket _socketClient = null;
        /// <summary>
        /// Lock for the lazy creation in SocketClient, so concurrent first reads build a single
        /// client.
        /// </summary>
        static object _object = new object();
        /// <summary>
        /// The first read creates a client, which connects on its own because AutoConnect is set,
        /// and later reads return it until DisposeSocketIO clears the field. The address is fixed
        /// when the client is created, so after BaseUriString changes the client must be disposed
        /// for the next read to use the new address.
        /// </summary>
        public static Socket SocketClient
        {
            get
            {
                lock (_object)
                {
                    if (null == _socketClient)
                    {
                        CreateSocketIO();
                    }
                    return _socketClient;
                }
            }
        }

        static void CreateSocketIO()
        {
            // Uses the default device address while no base address has been set.
            SetupSocketIO(InteractionAPIs.BaseUriString == null ? InteractionAPIs.DefaultUriString : InteractionAPIs.BaseUriString);
        }

        static void SetupSocketIO(string uri)
        {
            // clean up
            DisposeSocketIO();
            // create new client to connect to uri:8080
            var connectOption = new Quobject.SocketIoClientDotNet.Client.IO.Options();
            connectOption.ForceNew = true;
            connectOption.Multiplex = true;
            connectOption.Timeout = 10000;
            connectOption.AutoConnect = true;
            connectOption.Reconnection = true;
            connectOption.ReconnectionDelay = 500;
            _socketClient = Quobject.SocketIoClientDotNet.Client.IO.Socket(uri + ":8080", connectOption);
        }

        public static void DisposeSocketIO()
        {
            // Handlers for connect, disconnect and reconnect are removed before disconnecting so
            // none stay attached to the closed client; the field is then nulled so the next
            // SocketClient read builds a new one. With no client this does nothing.
            if (_socketClient != null)
            {
                if (_socketClient.HasListeners(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_CONNECT))
                {
                    _socketClient.Listeners(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_CONNECT).Clear();
                }
                if (_socketClient.HasListeners(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_DISCONNECT))
                {
                    _socketClient.Listeners(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_DISCONNECT).Clear();
                }
                if (_socketClient.HasListeners(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_RECONNECT))
                {
                    _socketClient.Listeners(Quobject.SocketIoClientDotNet.Client.Socket.EVENT_RECONNECT).Clear();
                }
                _socketClient.Disconnect();
                _socketClient.Close();
                _socketClient = null;
            }
        }

        //==========================================================================================

        public static void GetInfo()
        {
            InteractionAPIs.ApiResult res = new InteractionAPIs.ApiResult();
            // Blocking request with a 3 s timeout.
            InteractionAPIs.GetQuadaVelVersionSync(res);
            // ApiResult.Object parses Content on each access and gives null for a body that is not
            // a JSON object, which sends that case to the reset branch.
            if (res.Success == true && res.Object != null)
            {
                // Each key is read with ?. and then mapped to an empty string, so a missing key
                // leaves only that field empty; e.g. a body without subtype sets _subType to empty
                // while the other four are filled.
                _version = res.Object["version"]?.ToString();
                _version = _version == null ? "" : _version;
                _region = res.Object["region"]?.ToString();
                _region = _region == null ? "" : _region;
                _serial = res.Object["serial"]?.ToString();
                _serial = _serial == null ? "" : _serial;
                _type = res.Object["type"]?.ToString();
                _type = _type == null ? "" : _type;
                _subType = res.Object["subtype"]?.ToString();
                _subType = _subType == null ? "" : _subType;
            }
            else
            {
                // A failed request or unparsable body clears all five, so no value from an earlier
                // read remains.
                _version = "";
                _region = "";
                _serial = "";
                _type = "";
                _subType = "";
            }
        }

        public static void GetSSID()
        {
            InteractionAPIs.ApiResult res = new InteractionAPIs.ApiResult();
            InteractionAPIs.GetWifiInfoSync(res);
            if (res.Success == true && res.Object != null)
            {
                // Unlike GetInfo, the key is read without a null check, so the response object is
                // expected to carry ssid.
                _ssid = res.Object["ssid"].ToString();
            }
            else
            {
                _ssid = "";
            }
        }

        public static void GetMac()
        {
            InteractionAPIs.ApiResult res = new InteractionAPIs.ApiResult();
            InteractionAPIs.GetMacAddressSync(res);
            if (res.Success == true && res.Object != null)
            {
                // As in GetSSID, the response object is expected to carry mac.
                _macAddress = res.Object["mac"].ToString();
            }
            else
            {
                _macAddress = "";
            }
        }


        /// <summary>
        /// True when the device needs the upgrade, that is when its version sorts below FwVersion;
        /// an equal or newer version gives false.
        /// </summary>
        public static bool CompareVersion()
        {
            return CompareVersion(_version, _fwVersion);
        }

        private static bool CompareVersion(string oldver, string newver)
        {
            bool isLessThan = false;
            string[] oldnum = oldver.Split(new string[] { "." }, StringSplitOptions.None);
            string[] newnum = newver.Split(new string[] { "." }, StringSplitOptions.None);
            List<int> numold = new List<int>();
            List<int> numnew = new List<int>();
            for (int j = oldnum.Length > newnum.Length ? oldnum.Length : newnum.Length, i = 0; i < j; i++)
            {
                numold.Add(i >= oldnum.Length || !int.TryParse(oldnum[i], out int oldpart) ? 0 : oldpart);
                numnew.Add(i >= newnum.Length || !int.TryParse(newnum[i], out int newpart) ? 0 : newpart);
            }

            // Parts are compared left to right and the first difference decides; in the example 29
            // < 30 gives true. Equal parts throughout leave false, and an empty device version
            // becomes all zeros, so it is lower than any target with a nonzero part.
            for (int i = 0; i < numold.Count; i++)
            {
                if (numold[i] != numnew[i])
                {
                    if (numold[i] < numnew[i])
                    {
                        isLessThan = true;
                        break;
                    }
                    else
                    {
                        isLessThan = false;
                        break;
                    }
                }
            }
            return isLessThan;
        }

        static WebClient _upgradeClient = null;
        static object _object2 = new object();
        /// <summary>
        /// Callers read this to attach completion or progress handlers, and that first read is what
        /// creates the instance UpgradeFirmware uses.
        /// </summary>
        public static WebClient UpgradeClient
        {
            get
            {
                lock (_object2)
                {
                    if (_upgradeClient == null)
                    {
                        _upgradeClient = new WebClient();
                    }
                    return _upgradeClient;
                }
            }
        }

        public static void UpgradeFirmware()
        {
            // Posts the firmware package to the upgradepro endpoint together with the fixed
            // digest.
            UpgradeFirmware("upgradepro", _fwFile, _fwHash);
        }

        static void UpgradeFirmware(string UpgradeCmd, string UpgradeFile, string hash)
        {
            // Same address rule as the REST calls: the base address, or the default while it is
            // null.
            string url = InteractionAPIs.BaseUriString == null ? InteractionAPIs.DefaultUriString : InteractionAPIs.BaseUriString;
            Console.WriteLine("UpgradeFirmware xxx {0}", url);
            // Fixed user name plus the password shared through InteractionAPIs.Password.
            _upgradeClient.Credentials = new NetworkCredential("QuadaVel", InteractionAPIs.Password);
            // The whole package is read into memory; Convert.ToInt32 requires the length to fit in
            // an int, and a missing file throws before any request is sent.
            FileStream fs = new FileStream(UpgradeFile, FileMode.Open, FileAccess.Read);
            byte[] data = new byte[fs.Length];
            fs.Read(data, 0, Convert.ToInt32(fs.Length));
            fs.Close();


            // The multipart/form-data body is built by hand: each part opens with two dashes plus
            // the boundary declared in the Content-Type header, the file part comes first and the
            // digest text part second, and the body closes with the boundary followed by two more
            // dashes. The boundary text here must stay in step with the header value.
            List<byte> postData = new List<byte>();
            postData.AddRange(System.Text.Encoding.UTF8.GetBytes("------WebKitFormBoundary7MA4YWxkTrZu0gW\r\n"));
            postData.AddRange(System.Text.Encoding.UTF8.GetBytes("Content-Disposition: form-data; name=\"files\"; filename=\"pro.bin\"\r\n"));
            postData.AddRange(System.Text.Encoding.UTF8.GetBytes("Content-Type:application/octet-stream\r\n\r\n"));
            postData.AddRange(data);
            postData.AddRange(System.Text.Encoding.UTF8.GetBytes("\r\n"));
            postData.AddRange(System.Text.Encoding.UTF8.GetBytes("------WebKitFormBoundary7MA4YWxkTrZu0gW\r\n"));
            postData.AddRange(System.Text.Encoding.UTF8.GetBytes("Content-Disposition: form-data; name=\"digest\"\r\n\r\n"));
            postData.AddRange(System.Text.Encoding.UTF8.GetBytes(hash + "\r\n"));
            postData.AddRange(System.Text.Encoding.UTF8.GetBytes("------WebKitFormBoundary7MA4YWxkTrZu0gW--\r\n"));

            // Headers are added on the shared client and travel with this upload.
            _upgradeClient.Headers.Add("Content-Type", "multipart/form-data; boundary=----WebKitFormBoundary7MA4YWxkTrZu0gW");
            // UploadDataAsync returns at once and the outcome arrives through the WebClient's
            // completion event; a WebClient runs one operation at a time, so a second call before
            // completion throws.
            _upgradeClient.UploadDataAsync(new Uri(url + "/" + UpgradeCmd), "POST", postData.ToArray());
        }

        static WebClient _vhUpgradeClient = null;
        static object _object3 = new object();
        /// <summary>
        /// A separate lazily created WebClient for virtual-server uploads, so its handlers stay
        /// apart from the firmware client; it must be read before UpgradeVHServer, which uses the
        /// field directly.
        /// </summary>
        public static WebClient VHUpgradeClient
        {
            get
            {
                lock (_object3)
                {
                    if (_vhUpgradeClient == null)
                    {
                        _vhUpgradeClient = new WebClient();
                    }
                    return _vhUpgradeClient;
                }
            }
        }

        public static bool CheckVHRegistryCode(string regCode)
        {
            InteractionAPIs.ApiResult res = new InteractionAPIs.ApiResult();
            InteractionAPIs.PostCheckVHRegCode(regCode, res);
            // Returns true only when the request succeeds and the upper-cased reply contains OK;
            // any other reply, including one naming an invalid key, or a failed request, returns
            // false.
            if (res.Success && res.Content != null)
            {
                Console.WriteLine("注册码检查{0}", res.Content.ToUpper());
                if (res.Content.ToUpper().Contains("OK"))
                {
                    return true;
                }
                else
                {
                    bool re = res.Content.ToUpper().Contains("INVALID KEY");
                    return false;
                }

            }
            else
            {
                Console.WriteLine("注册码检查失败");
                return false;
            }
        }

        public static bool SetVHRegistryCode(string regCode)
        {
            InteractionAPIs.ApiResult res = new InteractionAPIs.ApiResult();
            InteractionAPIs.PostSetVHRegCode(regCode, res);
            // Success means the vh/register call returned HTTP 200; the reply body is not
            // inspected.
            if (res.Success)
            {
                Console.WriteLine("注册成功");
            }
            else
            {
                Console.WriteLine("注册失败");
            }
            return res.Success;
        }

        public static void UpgradeVHServer()
        {
            // Installs the virtual-server package through the vh/install endpoint.
            DeviceManage.UpgradeVHServer("vh/install", _vhFile);
        }

        static void UpgradeVHServer(string UpgradeCmd, string UpgradeFile)
        {
            // Post 的url
            string url = InteractionAPIs.BaseUriString == null ? InteractionAPIs.DefaultUriString : InteractionAPIs.BaseUriString;
            Console.WriteLine("UpgradeFirmware xxx {0}", url);
            // Same credentials and upload steps as UpgradeFirmware, except that the single part is
            // named vh with filename vhserver and no digest part follows.
            _vhUpgradeClient.Credentials = new NetworkCredential("QuadaVel", InteractionAPIs.Password);
            FileStream fs = new FileStream(UpgradeFile, FileMode.Open, FileAccess.Read);
            byte[] data = new byte[fs.Length];
            fs.Read(data, 0, Convert.ToInt32(fs.Length));
            fs.Close();

            List<byte> postData = new List<byte>();
            postData.AddRange(System.Text.Encoding.UTF8.GetBytes("------WebKitFormBoundary7MA4YWxkTrZu0gW\r\n"));
            postData.AddRange(System.Text.Encoding.UTF8.GetBytes("Content-Disposition: form-data; name=\"vh\"; filename=\"vhserver\"\r\n"));
            postData.AddRange(System.Text.Encoding.UTF8.GetBytes("Content-Type:application/octet-stream\r\n\r\n"));
            postData.AddRange(data);
            postData.AddRange(System.Text.Encoding.UTF8.GetBytes("\r\n"));
            postData.AddRange(System.Text.Encoding.UTF8.GetBytes("------WebKitFormBoundary7MA4YWxkTrZu0gW--\r\n"));

            _vhUpgradeClient.Headers.Add("Content-Type", "multipart/form-data; boundary=----WebKitFormBoundary7MA4YWxkTrZu0gW");
            // The outcome arrives through the completion event of the client returned by
            // VHUpgradeClient.
            _vhUpgradeClient.UploadDataAsync(new Uri(url + "/" + UpgradeCmd), "POST", postData.ToArray());
        }
    }
}
