/*
 * Runs a process-wide device discovery server. It creates a LAN engine and a cloud engine
 * according to the feature flags, refreshes them on timers, and tells them about network address
 * changes. It also lets hosts look up devices and subscribe to device and message events. The same
 * object manages pairing tokens: tokens issued to remote devices (permanent ones persisted in a
 * CredStringMap, temporary ones held in memory) and tokens obtained from remote devices
 * (persisted). It serves the /v1/auth/ endpoints and acts as a request filter that rejects calls
 * without a valid issued token when SecurityEnabled is set. The refresh timers are armed when the
 * instance is built; Start re-arms them and starts the dispatcher and engines, and Stop disables
 * the timers, clears sessions and empties the device list.
 */
namespace MilaRo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Threading;

    using HttpServer;
    using System.Net.Sockets;

    using MilaRo.Common;
    using MilaRo.Common.Diagnostics;
    using MilaRo.DeviceDiscovery.Core;
    using MilaRo.DeviceDiscovery.Lan;
    using MilaRo.DeviceDiscovery.Cloud;

    public class DeviceServer : ServletBase, IDeviceServer, IServletFilter
    {
        #region const

        private const string TAG = "DeviceServer";
        #endregion

        #region DeviceEvent

        /// <summary>
        /// Device Event reference publisher
        /// </summary>
        public event EventHandler<DeviceEventArgs> DeviceEvent;

        /// <summary>
        /// When debug logging is on, args.Device and its Info must be non-null, because the log
        /// line reads them. Subscribers run synchronously on the thread that raised the event.
        /// </summary>
        internal void RaiseDeviceEvent(DeviceEventArgs args)
        {
            if(Logger.IsD) Logger.D(TAG, "Device:{0} - {1}, Event:{2}", args.Device.Info.DeviceId, args.Device.Info.Alias, args.EventType.ToString());
            if (DeviceEvent != null) DeviceEvent(this, args);
        }

        /// <summary>
        /// Local device Event reference publisher
        /// </summary>
        public event EventHandler<LocalDeviceEventArgs> LocalDeviceEvent;

        internal void RaiseLocalDeviceEvent(LocalDeviceEventArgs arg)
        {
            if (LocalDeviceEvent != null) LocalDeviceEvent(this, arg);
        }
        #endregion

        #region Account methods
        /// <summary>
        /// Runs the binding steps in order: locate service URLs, load or register the device
        /// account, verify the user credentials with the cloud, then bind and start the cloud
        /// engine. The ResultCode of the first step that fails is returned, and exceptions
        /// propagate to the caller.
        /// </summary>
        public int BindAccount(string userName, string password, WaitHandle cancelRequested)
        {
            Assert.NotNull(_cloudEngine);

            // This check covers builds where Consts.CloudFeatures is off and no cloud engine was
            // created.
            if (_cloudEngine == null) return ResultCode.FAIL;

            try
            {
                // Locate urls for all account related services
                if (!ServiceUrls.LocateAllUrls()) return ResultCode.LOCATE_SERVICE_URLS_FAILED;

                // check if device account is registered
                DeviceAccount deviceAccount = DeviceAccountHelper.Load();
                if (deviceAccount == null)
                {
                    // if not, register device firstly
                    deviceAccount = CloudEngineHelper.RegisterDeviceAccount(_localDevice, cancelRequested);
                    // A failed registration returns before anything is saved, so the next call
                    // tries to register again.
                    if (deviceAccount == null) return ResultCode.REGISTER_DEVICE_ACCOUNT_FAILED;

                    // The account is saved only when it has just been registered, so later binds
                    // reuse it through Load.
                    deviceAccount.Save();
                }

                EvritraAccount evritraAccount = CloudEngineHelper.VerifyEvritraAccount(userName, password, _localDevice, deviceAccount, cancelRequested);
                if (evritraAccount == null) return ResultCode.VERIFY_EVRITRA_ACCOUNT_FAILED;

                // The engine is bound before it starts, so Start runs with both accounts already
                // set.
                _cloudEngine.BindAccount(evritraAccount, deviceAccount);
                _cloudEngine.Start();
                return ResultCode.SUCC;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Stops the cloud engine before unbinding and returns the unbind result. With no cloud
        /// engine it returns true, since there is nothing to unbind. Any exception is logged and
        /// replaced by a CloudException with UNKNOWN.
        /// </summary>
        public bool UnbindAccount(WaitHandle cancelRequested)
        {
            Assert.NotNull(_cloudEngine);

            if (_cloudEngine == null) return true;

            try
            {
                _cloudEngine.Stop();
                return _cloudEngine.UnbindAccount(cancelRequested);
            }
            catch (Exception e)
            {
                Logger.E(TAG, e);
                throw new CloudException(CloudError.UNKNOWN);
            }
        }

        public bool IsAccountBound()
        {
            return _cloudEngine != null && _cloudEngine.IsAccountBound();
        }

        /// <summary>
        /// Both out values stay null unless an account is bound. An exception while reading the
        /// account is swallowed, leaving whatever had been assigned up to that point.
        /// </summary>
        public void GetBoundAccount(out string accountId, out string accountPassword)
        {
            accountId = null;
            accountPassword = null;

            try
            {
                if (_cloudEngine != null && _cloudEngine.IsAccountBound())
                {
                    accountId = _cloudEngine.EvritraAcount.Id;
                    accountPassword = _cloudEngine.EvritraAcount.Password;
                }
            }
            catch
            {
            }
        }

        #endregion

        #region Server Start/Stop

        public void Start()
        {
            // The dispatcher starts first so messages from the engines have a consumer. Each timer
            // is re-armed with a full interval before its first callback.
            _messageDispatcher.Start();
            if (_cloudRefreshTimer != null) _cloudRefreshTimer.Change(Consts.CLOUD_DEVICE_REFRESH_INTERVAL, Consts.CLOUD_DEVICE_REFRESH_INTERVAL);
            if (_lanRefreshTimer != null) _lanRefreshTimer.Change(Consts.LAN_DEVICE_REFRESH_INTERVAL, Consts.LAN_DEVICE_REFRESH_INTERVAL);
            if (_lanEngine != null) _lanEngine.Start();
            // The cloud engine starts only when an account is bound; BindAccount starts it later
            // otherwise.
            if (_cloudEngine != null && _cloudEngine.IsAccountBound()) _cloudEngine.Start();
        }

        public void Stop()
        {
            try
            {
                // stop cloud and lan refresh timer
                if (_cloudRefreshTimer != null) _cloudRefreshTimer.Change(Timeout.Infinite, Timeout.Infinite);
                if (_lanRefreshTimer != null) _lanRefreshTimer.Change(Timeout.Infinite, Timeout.Infinite);

                SessionManager.Clear();

                // stop engines
                if(_cloudEngine != null) _cloudEngine.Stop();
                if (_lanEngine != null) _lanEngine.Stop();
                _messageDispatcher.Stop();

                // clear device list
                _deviceList.Clear();
            }
            catch { }
        }
        
        #endregion

        #region Device Manager

        /// <summary>
        /// Without useCachedInfo, an unknown id returns null. With it, an unknown id yields a
        /// placeholder Device that holds only the id, and missing fields are filled from the
        /// DeviceList cache.
        /// </summary>
        public Device GetDevice(string deviceId, bool useCachedInfo = false)
        {
            Device device = _deviceList.Get(deviceId);
            if (useCachedInfo)
            {
                if (device == null)
                {
                    device = new Device();
                    device.Info = new DeviceInfo(deviceId);
                }
                DeviceList.Instance.UpdateMissingDeviceInfoByCache(device);
            }

            return device;
        }

        /// <summary>
        /// Synchronized locks on this instance, so the timers and host calls never run two
        /// refreshes at the same time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Refresh()
        {
            if (_lanEngine != null) _lanEngine.Refresh();
            if (_cloudEngine != null) _cloudEngine.Refresh();
        }

        public Device[] ListDevices()
        {
            return _deviceList.ToArray();
        }

        public Device GetLocalDevice()
        {
            return _localDevice;
        }

        //returns the local ip address, preferring the given one if it is still valid
        private static string GetLocalPublicIp(string preferedAddress)
        {
            try
            {
                // An empty host name makes Dns return the addresses of the local machine.
                IPAddress[] addrs = Dns.GetHostAddresses(string.Empty);

                List<IPAddress> validAddrs = new List<IPAddress>();

                foreach(IPAddress addr in addrs)
                {
                    if (addr.AddressFamily != AddressFamily.InterNetwork) continue;

                    if (IPAddress.IsLoopback(addr)) continue;

                    validAddrs.Add(addr);
                }

                if (validAddrs.Count == 0) return "0.0.0.0";
                else if (validAddrs.Count == 1) return validAddrs[0].ToString();//it doesn't matter what the old one is, if only one valid addr just return it

                if (!string.IsNullOrEmpty(preferedAddress))
                {
                    foreach (IPAddress valid in validAddrs)
                    {
                        if (preferedAddress == valid.ToString())
                            return valid.ToString();
                    }
                }

                return validAddrs[0].ToString();//no preferred match, pick the first of them
            }
            catch(Exception ex)
            {
                Logger.E(TAG, "GetLocalPublicIp error;{0}", ex);
            }

            return "0.0.0.0";
        }

        /// <summary>
        /// Updates all service urls with the current local ip address after network changes (cable plug/unplug, etc).
        /// </summary>      
        private void UpdateServiceUrl(Dictionary<ServiceType, string> services)
        {
            try
            {
                string extractStr = _localDevice.Services[ServiceType.DEVICE].Split(new string[] { "//", ":" }, StringSplitOptions.RemoveEmptyEntries)[1];
                string ip = GetLocalPublicIp(extractStr);
                
                // Nothing changes when no address is available or the current host is still valid.
                if(string.IsNullOrEmpty(ip) || ip == "0.0.0.0" || extractStr == ip) return;

                // Keys are copied to an array first because assigning values while enumerating
                // Keys would throw. Each URL is rewritten by plain text replacement of the old
                // host with the new one.
                lock (_localDevice)
                {
                    ServiceType[] serviceTypes = new ServiceType[services.Count];
                    services.Keys.CopyTo(serviceTypes, 0);
                    foreach (ServiceType type in serviceTypes) services[type] = services[type].Replace(extractStr, ip);    
                }
            }
            catch(Exception ex)
            {
                Logger.E(TAG, "UpdateServiceUrl error:{0}", ex);                
            }
        }
        
        /// <summary>
        /// Service URLs are refreshed on each event while the network is up, but the engines are
        /// told only when 30 s have passed since the previous event. For example, events at t=0, 10
        /// s and 45 s: t=0 passes because the last time starts at DateTime.MinValue, t=10 s is
        /// skipped, and t=45 s passes because 10+30=40 is earlier than 45.
        /// </summary>
        private void OnNetworkChanged(object sender, EventArgs e)
        {
            Logger.I(TAG, "OnNetworkChanged: IsNetworkAvailable = " + NetworkInterface.GetIsNetworkAvailable().ToString());

            if(NetworkInterface.GetIsNetworkAvailable())
            {
                string ip = GetLocalPublicIp(null);
                // Link-local 169.254.x.x addresses appear when no address was assigned, so the
                // URLs keep their old host.
                if (ip != null && !ip.StartsWith("169.254")) UpdateServiceUrl(_localDevice.Services);
            }

            //ms, get the time you need to wait to trigger opertions in network
            const int opertionInterval = 30000; //30 seconds
            DateTime opertionTime = _lastOnNetWorkAvailable.AddMilliseconds(opertionInterval);
            // The timestamp is updated on every event, including throttled ones, so events
            // arriving less than 30 s apart keep suppressing the engine calls.
            _lastOnNetWorkAvailable = DateTime.Now;

            //if current time is less then the time you need wait for lastOnNetWorkAvailable, just return
            if (DateTime.Now < opertionTime) return;

            //since in this class, the LanEngine is a field of itself, so we just handle the broadcast channel here
            //but the cloud's TCP channel is controlled by CloudEngine, so we need to let cloud self to handle it
            if (_cloudEngine != null) _cloudEngine.OnNetworkChanged();
            if (_lanEngine != null) _lanEngine.OnNetworkChanged();
        }

        #endregion

        #region ctor

        /// <summary>
        /// When false, the request filter lets every request through, ApplyToken and
        /// IsAppliedTokenValid succeed without contacting the remote device, and ApplyTokenHandler
        /// accepts requests as temporary.
        /// </summary>
        public bool SecurityEnabled = false;

        /// <summary>
        /// Every permanent token is written through to _PermanentIssuedTokenStore. Temporary tokens
        /// live only in memory and are lost when the process ends.
        /// </summary>
        public  Dictionary<string /* remote device */, string /* Issued Token */ > PermanentIssuedTokens = new Dictionary<string, string>();
        private CredStringMap _PermanentIssuedTokenStore;

        public Dictionary<string /* remote device */, string /* Issued Token */ > TemporaryIssuedTokens = new Dictionary<string, string>();

        /// <summary>
        /// Tokens this device has obtained from remote devices, keyed by remote device id and
        /// mirrored in _AppliedTokenStore.
        /// </summary>
        public Dictionary<string /* remote device */, string /* Applied Token */ > AppliedTokens = new Dictionary<string, string>();
        private CredStringMap _AppliedTokenStore;

        public static DeviceServer Instance
        {
            get
            {
                // The first access builds the server, which loads the stored tokens, creates the
                // engines and arms their refresh timers.
                if(_instance == null) _instance = new DeviceServer();
                return _instance;
            }
        }

        public static DeviceServer _instance;

        private DeviceServer()
        {
            _PermanentIssuedTokenStore = new CredStringMap(Consts.CRED_SETTINGS_PREFIX + "IssuedToken");
            // Both stores must exist before LoadTokens reads them.
            _AppliedTokenStore = new CredStringMap(Consts.CRED_SETTINGS_PREFIX + "AppliedToken");

            //load tokens
            LoadTokens();

            //singleton object
            _localDevice = LocalDevice.Instance;
            _deviceList = DeviceList.Instance;
            _messageHandler = new MessageHandler();
            _messageDispatcher = MessageDispathcer.Instance;

            //create engines based on supported device feature flags
            if (Consts.LanFeatures)
            {
                //create and initialize lan engine
                _lanEngine = new LanEngine();

                // The timer runs from construction, with its first callback after one interval,
                // even if Start is never called.
                _lanRefreshTimer = new Timer(TimerLanRefresh, this, Consts.LAN_DEVICE_REFRESH_INTERVAL, Consts.LAN_DEVICE_REFRESH_INTERVAL);
            }

            if(Consts.CloudFeatures)
            {
                //create and initialize cloud engine
                _cloudEngine = new CloudEngine();

                _cloudRefreshTimer = new Timer(TimerCloudRefresh, this, Consts.CLOUD_DEVICE_REFRESH_INTERVAL, Consts.CLOUD_DEVICE_REFRESH_INTERVAL);
            }

            //hook message handler to dispatcher
            _messageDispatcher.NewMessageArriveEvent += _messageHandler.HandleNewMessageArriveEvent;

            // Address changes are delivered on a system thread to OnNetworkChanged.
            NetworkChange.NetworkAddressChanged += OnNetworkChanged;
        }

        ~DeviceServer()
        {
            _messageDispatcher.NewMessageArriveEvent -= _messageHandler.HandleNewMessageArriveEvent;
        }

        private CloudEngine _cloudEngine;
        private Timer _cloudRefreshTimer;
        private LanEngine _lanEngine;
        private Timer _lanRefreshTimer;

        //wait 30 seconds after last time's operation to relaunch the engines' network channels
        private DateTime _lastOnNetWorkAvailable;

        private LocalDevice _localDevice;
        private DeviceList _deviceList;
        private MessageDispathcer _messageDispatcher;
        private MessageHandler _messageHandler;

        /// <summary>
        /// Cloud refresh is skipped while no account is bound.
        /// </summary>
        private void TimerCloudRefresh(object stateInfo)
        {
            Assert.NotNull(_cloudEngine);

            if (_cloudEngine != null && _cloudEngine.IsAccountBound()) _cloudEngine.Refresh();
        }

        private void TimerLanRefresh(object stateInfo)
        {
            Assert.NotNull(_lanEngine);
            if (_lanEngine != null) _lanEngine.Refresh();
        }

        
        #endregion

        #region register service

        /// <summary>
        /// Registers the url of a local service under the given service type.
        /// </summary>
        /// <param name="serviceType">service type</param>
        /// <param name="port">service port</param>
        /// <param name="urlSuffix">service url suffix</param>
        public void RegisterService(ServiceType serviceType, int port, string urlSuffix )
        {
            try
            {
                string ip = GetLocalPublicIp(null);
                _localDevice.Services.Add(serviceType, string.Format("http://{0}:{1}{2}", ip, port.ToString(), urlSuffix));
            }
            catch (Exception)
            {      
                return;
            }
        }

        #endregion

        #region Send message

        public int SendMessage(string deviceId, string action, Dictionary<string, string> parameters)
        {
            throw new NotImplementedException("not used currently by any MilaRo features");
        }

        #endregion

        #region MessageEvent

        /// <summary>
        /// Message Event reference publisher
        /// </summary>
        public event EventHandler<MessageEventArgs> MessageEvent;

        internal void RaiseMessageEvent(MessageEventArgs args)
        {
            // Subscribers run synchronously on the raising thread.
            if (MessageEvent != null) MessageEvent(this, args);
        }
        #endregion

        #region security part

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so this relies on the in-memory maps being
        /// empty, as they are when the constructor calls it.
        /// </summary>
        private void LoadTokens()
        {
            String[] list = _PermanentIssuedTokenStore.List();
            if (list != null)
            {
                foreach (string item in list)
                {
                    PermanentIssuedTokens.Add(item, _PermanentIssuedTokenStore.Get(item));
                }
            }

            list = _AppliedTokenStore.List();
            if (list != null)
            {
                foreach (string item in list)
                {
                    AppliedTokens.Add(item, _AppliedTokenStore.Get(item));
                }
            }
        }

        public string GetAppliedToken(string remoteDeviceId)
        {
            // Returns null when no token has been obtained from that device.
            string token = null;
            AppliedTokens.TryGetValue(remoteDeviceId, out token);

            return token;
        }
        /// <summary>
        /// A permanent token takes precedence over a temporary one. isPermanent is left unchanged
        /// when null is returned.
        /// </summary>
        public string GetIssuedToken(string remoteDeviceId, ref bool isPermanent)
        {
            if (PermanentIssuedTokens.ContainsKey(remoteDeviceId))
            {
                isPermanent = true;
                return PermanentIssuedTokens[remoteDeviceId];
            }
            else if(TemporaryIssuedTokens.ContainsKey(remoteDeviceId))
            {
                isPermanent = false;
                return TemporaryIssuedTokens[remoteDeviceId];
            }

            return null;
        }

        public bool IsLoggedIn()
        {
            Assert.NotNull(_cloudEngine);

            if (_cloudEngine == null) return false;

            return _cloudEngine.IsLoggedIn;
        }

        public string GetCloudToken(string realm)
        {
            Assert.NotNull(_cloudEngine);

            if (_cloudEngine == null) return null;

            return _cloudEngine.GetCloudToken(realm);
        }


        /// <summary>
        /// Searches the values of both maps, so a token is accepted whichever device it was issued
        /// to.
        /// </summary>
        public bool IsIssuedTokenValid(string token)
        {
            return PermanentIssuedTokens.ContainsValue(token) || TemporaryIssuedTokens.ContainsValue(token);
        }

        /// <summary>
        /// With security on, this asks the remote device's DEVICE service through AuthClient
        /// whether the token is valid. An unknown device or a missing service throws
        /// ArgumentException instead of returning false.
        /// </summary>
        public bool IsAppliedTokenValid(string remoteDeviceId, string appliedToken, CancellationToken ct)
        {
            if (!SecurityEnabled) return true;

            Assert.NotNEWS(remoteDeviceId);
            Assert.NotNEWS(appliedToken);

            Device device = GetDevice(remoteDeviceId, false);
            if (device == null)
            {
                Logger.W(TAG, "can not got the device with deivceid = {0}", remoteDeviceId);
                throw new ArgumentException("device not exists");
            }

            if (!device.Services.ContainsKey(ServiceType.DEVICE))
            {
                Logger.W(TAG, "cannot get the 1.0 device auth service");
                throw new ArgumentException("device auth service not exists");
            }

            string url = device.Services[ServiceType.DEVICE];
            AuthClient client = new AuthClient(url);
            client.SetCancellationToken(ct);

            return client.VerifyAppliedToken(appliedToken);
        }


        public void RevokeIssuedToken(string remoteDeviceId)
        {
            try
            {
                // The persistent entry is deleted only when an in-memory permanent token existed.
                // Errors are ignored.
                if(PermanentIssuedTokens.Remove(remoteDeviceId)) _PermanentIssuedTokenStore.Delete(remoteDeviceId);
                TemporaryIssuedTokens.Remove(remoteDeviceId);
            }
            catch (Exception)
            {
                //ignore it.
            }
        }

        public void DropAppliedToken(string remoteDeviceId)
        {
            try
            {
                AppliedTokens.Remove(remoteDeviceId);
                // The store delete is attempted even when no token was held in memory.
                _AppliedTokenStore.Delete(remoteDeviceId);
            }
            catch (Exception)
            {
                //ignore it.
            }
        }

        /// <summary>
        /// An existing permanent token is returned whatever isPermanent says, and a temporary one
        /// is reused only when a temporary token is requested. Asking for a permanent token when a
        /// temporary one exists creates a new permanent token and keeps the old temporary one,
        /// which still passes IsIssuedTokenValid.
        /// </summary>
        public string CreateIssuedToken(string remoteDeviceId, bool isPermanent = false)
        {
            if (PermanentIssuedTokens.ContainsKey(remoteDeviceId)) return PermanentIssuedTokens[remoteDeviceId];

            if (!isPermanent && TemporaryIssuedTokens.ContainsKey(remoteDeviceId)) return TemporaryIssuedTokens[remoteDeviceId];

            string newToken = GenerateTokenValue();

            if (isPermanent)
            {
                PermanentIssuedTokens.Add(remoteDeviceId, newToken);
                _PermanentIssuedTokenStore.Set(remoteDeviceId, newToken);
            } 
            else TemporaryIssuedTokens.Add(remoteDeviceId, newToken);

            return newToken;
        }

        /// <summary>
        /// 32 random bytes become 64 uppercase hexadecimal characters once BitConverter's dashes
        /// are removed.
        /// </summary>
        private static string GenerateTokenValue()
        {
            byte[] bytes = new byte[32];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        /// <summary>
        /// With security on, the device must currently be listed and offer a DEVICE service before
        /// the local cache is checked. Otherwise a token is requested from the remote device using
        /// the local device id, then stored in memory and in _AppliedTokenStore. An empty reply
        /// returns false, with appliedToken left null from the failed lookup.
        /// </summary>
        public bool ApplyToken(string remoteDeviceId, out string appliedToken, CancellationToken ct)
        {
            if(!SecurityEnabled)
            {
                appliedToken = "";
                return true;
            }

            Assert.IsFalse(string.IsNullOrEmpty(remoteDeviceId));

            Device device = GetDevice(remoteDeviceId, false);
            if (device == null)
            {
                Logger.W(TAG, "can not got the device with deivceid = {0}", remoteDeviceId);
                appliedToken = null;
                return false;
            }

            if (!device.Services.ContainsKey(ServiceType.DEVICE))
            {
                Logger.W(TAG, "cannot get the 1.0 device auth service");
                appliedToken = null;
                return false;
            }

            string url = device.Services[ServiceType.DEVICE];

            if(AppliedTokens.TryGetValue(remoteDeviceId, out appliedToken))
            {
                if (Logger.IsD) Logger.D(TAG, "got the token at local");
                return true;
            }

            try
            {
                AuthClient client = new AuthClient(url);
                client.SetCancellationToken(ct);
                string Token = client.ApplyToken(_localDevice.Info.DeviceId);

                if (string.IsNullOrEmpty(Token)) return false;

                appliedToken = Token;
                
                AppliedTokens.Add(remoteDeviceId, appliedToken);
                _AppliedTokenStore.Set(remoteDeviceId, appliedToken);

                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Devices come from the cache, so devices that are offline still appear. A device that
        /// holds both a permanent and a temporary token is listed twice.
        /// </summary>
        public List<Device> ListDeviceWithIssuedToken()
        {
            List<Device> tokenIssuedDeviceList = new List<Device>();

            //get permanent issued device
            foreach (KeyValuePair<string, string> pair in PermanentIssuedTokens)
            {
                var device = GetDevice(pair.Key, true);
                tokenIssuedDeviceList.Add(device);
            }

            //get temporary issued device
            foreach (KeyValuePair<string, string> pair in TemporaryIssuedTokens)
            {
                var device = GetDevice(pair.Key, true);
                tokenIssuedDeviceList.Add(device);
            }

            return tokenIssuedDeviceList;
        }

        #endregion

        #region event handle

        public event ApplyTokenHandler OnApplyToken = null;
        
        /// <summary>
        /// With security on, the host's OnApplyToken handler decides; if no handler is subscribed,
        /// the request is declined.
        /// </summary>
        internal ApplyTokenResult ApplyTokenHandler(string deviceid)
        {
            if (!SecurityEnabled) return ApplyTokenResult.AcceptTemporary;
            if (OnApplyToken != null) return OnApplyToken(deviceid);

            return ApplyTokenResult.Decline;
        }

        /// <summary>
        /// Host call this function in order to wakeup specific device.
        /// </summary>
        /// <param name="remoteDeviceId">Id of the device to wake up.</param>
        public void Wakeup(string remoteDeviceId)
        {
            Device device = GetDevice(remoteDeviceId, false);
            if(device == null)
            {
                return;
            }

            try
            {
                // Sends five wake packets 200 ms apart to each MAC address, which blocks the
                // caller for about one second per address. An exception stops the remaining sends
                // silently.
                foreach(var macAddress in device.Info.MacAddrs)
                {
                    for(int i = 0; i < 5; i++)
                    { 
                        WakeupHelper.SendWakeupMessage(macAddress);
                        Thread.Sleep(200);
                    }
                }  
            }
            catch (Exception)
            {
                return ;
            }
        }

        public override void Process(IHttpContext context, string[] parts, IRequest request, IResponse response)
        {
            // Requests under PrefixUrl are handled by AuthServer.
            AuthServer.Process(context, parts, request, response);
        }

        public override string PrefixUrl
        {
            get { return "/v1/auth/"; }
        }

        #endregion

        ProcessingResult IServletFilter.Process(RequestContext context)
        {
            if (!SecurityEnabled) return ProcessingResult.Continue;

            String absolute_path = context.Request.Uri.AbsolutePath;
            // A trailing slash is added so "/v1/auth" also matches the "/v1/auth/" prefix.
            if(!absolute_path.EndsWith("/")) absolute_path = absolute_path + "/";
            bool is_auth_path = absolute_path.StartsWith(PrefixUrl);

            // Auth endpoints bypass the check so remote devices can obtain a token in the first
            // place.
            if(is_auth_path) return ProcessingResult.Continue;

            bool isValid = false;

            // Any other request needs a "token" parameter equal to a currently issued token;
            // otherwise a 403 is sent and processing stops.
            bool found = context.Request.Parameters.Exists("token");
            if (found)
            {
                string token = context.Request.Parameters["token"];
                isValid = IsIssuedTokenValid(token);
            }
            
            if(!isValid)
            {
                context.Response.Status = HttpStatusCode.Forbidden;
                return ProcessingResult.SendResponse;
            }

            return ProcessingResult.Continue;
        }
    }
}
