/*
 * Sends game-server requests and handles their common replies. Request serializes the parameters
 * to JSON and skips the network when offline. It picks the base or portal URL, adds version,
 * token, network and device headers, and posts through WebProtocol.CHttp. Each reply first updates
 * the server clock and token in _SyncServerInfo. Then _OnResponse raises AuthFail or
 * VersionRequired events and calls the caller's callback only when neither applies.
 * CWebServiceResult wraps a reply's JSON, error text and user data, and EncryptPostData offers an
 * XOR, MD5 and hex encoding of a body.
 */
using System;
using System.Collections.Generic;
using System.Net;
using MiniJSON;
using UnityEngine;
using WebProtocol;
using GLib;

namespace WebService
{
    public class CWebService
    {
        /// <summary>
        /// Implementation type passed to CHttp.Request for every call; it can be replaced before
        /// requests are sent.
        /// </summary>
        public static System.Type httpImpType = typeof( CHttpImp_WWW );

        /// <summary>
        /// Action names are appended directly, so these bases must end with '/'. CommandHandler can
        /// replace m_sBaseURL at run time.
        /// </summary>
        public static string m_sBaseURL = @"http://localhost:8080/";
        public static string m_sPortalURL = "http://192.168.200.65:44000/";
        public static string m_sAreaURL = "http://203.0.113.10:37410/id/asset/";
        public static string m_sAssetURL = string.Empty;

        /// <summary>
        /// Raised from _OnResponse for auth failures and required updates. Replies that raise one
        /// of these do not reach the request's callback.
        /// </summary>
        public static event EventHandler eventHandler;

        public enum eEvent
        {
            None,
            AuthFail,
            VersionRequired,
        }

        /// <summary>
        /// o carries the event detail: "AuthFail" for auth failures, or the reply's UpdateUrl
        /// (empty if missing) for version updates.
        /// </summary>
        public delegate void EventHandler( eEvent e, string url, object o );

        /// <summary>
        /// Passed among a request's userData; Portal sends the request to m_sPortalURL.
        /// </summary>
        public enum Option
        {
            None,
            Portal
        }

        /// <summary>
        /// The client version comes from ServerInterface. The required version starts low and is
        /// raised by VersionRequired fields in replies.
        /// </summary>
        static Version m_versionClient = new Version( ServerInterface.Version() );
        static Version m_versionRequired = new Version( "0.0.1" );

        public static string versionRequired { get { return m_versionRequired.ToString(); } }
        /// <summary>
        /// Uses System.Version ordering, so client 1.2.0 against required 1.3 gives true and
        /// CheckVersion fails.
        /// </summary>
        public static bool isNewVersionRequired { get { return m_versionClient < m_versionRequired; } }

        /// <summary>
        /// 次次建立連線時發送至伺服器的 device token
        /// </summary>
        static string m_sToken = "A";

        /// <summary>
        /// Replaceable alert hooks used by CheckVersion; the defaults only log.
        /// </summary>
        public static Action m_fnAlertInternetRequired = () =>
        {
            Debug.Log( "Internet required" );
        };
        public static Action m_fnAlertVersionRequired = () =>
        {
            Debug.Log( "Version " + versionRequired + " requiered" );
        };

        #region 時間同步

        /// <summary>
        /// Server Unix time and local stopwatch seconds captured at the last sync; a zero server
        /// time means no sync has happened yet.
        /// </summary>
        static long m_tLastSyncedServerTime = 0;
        static long m_tLastSyncedTimeCount = 0;
        static readonly System.Diagnostics.Stopwatch m_stopwatch = System.Diagnostics.Stopwatch.StartNew();
        static long timeCount
        {
            // Whole seconds from a monotonic stopwatch, so changes to the device clock do not
            // shift the derived server time.
            get { return ( long ) m_stopwatch.Elapsed.TotalSeconds; }
        }

        public static bool isTimeSynced { get { return m_tLastSyncedServerTime > 0; } }
        public static DateTime serverTime { get { return GUtTime.UnixTimeToDateTime( tServerTime ); } }
        /// <summary>
        /// Server time advanced by local elapsed time. If synced at 1,000,000 when timeCount was
        /// 50, then at timeCount 80 this gives 1,000,030. Before any sync it is just seconds since
        /// the stopwatch started.
        /// </summary>
        public static long tServerTime { get { return ( timeCount - m_tLastSyncedTimeCount ) + m_tLastSyncedServerTime; } }

        #endregion //時間同步





        /// <summary>
        /// Send a server request
        /// </summary>
        public static void Request( string sAction, Dictionary< string, string > post, string guid, Action< CWebServiceResult > fnCallback, params object[] userData )
        {
            // Both dictionary overloads serialize to JSON and reuse the string overload.
            Request( sAction, Json.Serialize( post ), guid, fnCallback, userData );
        }

        /// <summary>
        /// Send a server request
        /// </summary>
        public static void Request( string sAction, Dictionary< string, object > post, string guid, Action< CWebServiceResult > fnCallback, params object[] userData )
        {
            Request( sAction, Json.Serialize( post ), guid, fnCallback, userData );
        }

        /// <summary>
        /// Send a server request
        /// </summary>
        public static void Request( string sAction, string postJson, string guid, Action< CWebServiceResult > fnCallback, params object[] userData )
        {
            // pre-check: has no internet connection
            if( !_Pretest( fnCallback, sAction, userData ) )
                return;

            // update URL
            bool isPortal = false;
            // Any Option.Portal among userData switches to the portal URL. userData is also passed
            // through unchanged to the result.
            if( userData != null )
            {
                foreach( var data in userData )
                    if( data is CWebService.Option && ( CWebService.Option ) data == CWebService.Option.Portal )
                    {
                        isPortal = true;
                        break;
                    }
            }

            string url = isPortal ? m_sPortalURL : m_sBaseURL;
            url = url + sAction;

            // headers
            var headers = new WebHeaderCollection();
            headers.Set( "GAME_VERSION", m_versionClient.ToString() );
            // Sends the last TOKEN header received, or the initial value before any reply.
            headers.Set( "GAME_TOKEN", m_sToken );
            headers.Set( "NETWORK_TYPE", GetNetworkConnectionType() );
            headers.Set( "DEVICE_UID", Singleton< Main >.Instance.GetMachineID() );
            headers.Set( "DEVICE_MODEL", SystemInfo.deviceModel );

            // params
            var postData = new Dictionary< string, object >
            {
                { "params", postJson },
                { "qid", guid }
            };

            // request
            WebProtocol.CHttp.Request( httpImpType, url, postData, "POST",
                                       Singleton< Main >.Instance.Platform(), Localization.language, true, true, resp =>
                                       {
                                           // Response headers are read before the result is handed
                                           // on, so the clock and token are current when the
                                           // callback runs.
                                           _SyncServerInfo( resp );
                                           _OnResponse( new CWebServiceResult( resp.respText, resp.error, userData ), sAction, fnCallback );
                                       }, null, headers );
        }

        static bool _Pretest( Action< CWebServiceResult > fnCallback, string sAction, params object[] userData )
        {
            // precheck: has network connection
            if( !CWebCommon.IsConnectedToInternet )
            {
                // Offline requests complete at once with "Disconnected from internet", the exact
                // text CWebServiceResult.IsNoConnection tests for.
                _OnResponse
                (
                    new CWebServiceResult( string.Empty, "Disconnected from internet", userData ),
                    sAction, fnCallback
                );
                return false;
            }

            return true;
        }

        static void _OnResponse( CWebServiceResult result, string url, Action< CWebServiceResult > fnCallback )
        {
            eEvent evtType = eEvent.None;

            // AuthFail is flagged only when a handler is subscribed; without one, the callback
            // still runs.
            if( result.jsonValue.Get< bool >( "AuthFail" ) && eventHandler != null )
            {
                evtType = eEvent.AuthFail;
                eventHandler( eEvent.AuthFail, url, "AuthFail" );
            }

            try
            {
                string sVersionRequired = result.jsonValue.Get< string >( "VersionRequired" );
                if( !string.IsNullOrEmpty( sVersionRequired ) )
                {
                    // The required version is replaced by the server's value even when it is lower
                    // than the previous one.
                    m_versionRequired = new Version( sVersionRequired );
                    if( isNewVersionRequired )
                    {
                        // VersionRequired suppresses the callback whether or not a handler is
                        // subscribed.
                        evtType = eEvent.VersionRequired;
                        if( eventHandler != null )
                            eventHandler( eEvent.VersionRequired, url, result.jsonValue.Get< string >( "UpdateUrl", string.Empty ) );
                    }
                }
            }
            catch( Exception e )
            {
                // Only argument, format and overflow errors from parsing the version are logged.
                // Anything else propagates out of the response handler.
                if( e is System.ArgumentException ||
                    e is System.ArgumentNullException ||
                    e is System.ArgumentOutOfRangeException ||
                    e is System.FormatException ||
                    e is System.OverflowException )
                {
                    Debug.Log( e.Message );
                }
                else throw;
            }

            // Only replies that raised no event reach the callback, including offline and error
            // results.
            if( evtType == eEvent.None && fnCallback != null )
            {
                // general response
                fnCallback( result );
            }
        }

        public static bool CheckVersion() { return CheckVersion( true ); }
        /// <summary>
        /// With bAlert, at most one alert is shown, and the internet alert takes precedence. The
        /// method returns true only when online and the client meets the required version.
        /// </summary>
        public static bool CheckVersion( bool bAlert )
        {
            if( bAlert )
            {
                if( !CWebCommon.IsConnectedToInternet )
                    m_fnAlertInternetRequired();
                else if( isNewVersionRequired )
                    m_fnAlertVersionRequired();
            }

            return !isNewVersionRequired && CWebCommon.IsConnectedToInternet;
        }

        private static string GetNetworkConnectionType()
        {
            // These values are sent as the NETWORK_TYPE header.
            switch( Application.internetReachability )
            {
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    return "Carrier";
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    return "Wifi";
                default:
                    return "None";
            }
        }

        static void _SyncServerInfo( CHttpImp resp )
        {
            string sServerDate = string.Empty;
            // Tries "Date" first, then "DATE", so either casing of the header name is found.
            if( !resp.respHeaders.TryGetValue( "Date", out sServerDate ) )
                resp.respHeaders.TryGetValue( "DATE", out sServerDate );
            if( !string.IsNullOrEmpty( sServerDate ) )
            {
                // The HTTP Date header is stored together with the stopwatch reading taken now, so
                // tServerTime counts on from this point.
                m_tLastSyncedServerTime = GUtTime.DataTimeToUnixTime( DateTime.Parse( sServerDate ) );
                m_tLastSyncedTimeCount = timeCount;
            }

            // A TOKEN header replaces the token sent with later requests.
            if( resp.respHeaders.ContainsKey( "TOKEN" ) )
                m_sToken = resp.respHeaders[ "TOKEN" ];
        }

        /// <summary>
        /// Cyclic XOR of bData from istart up to iend with encrypt, starting at iidx and wrapping
        /// to 0 at the table's end.
        /// </summary>
        private static void _Encrypt( byte[] bData, int istart, int iend, byte[] encrypt, int iidx )
        {
            while( istart < iend )
            {
                bData[ istart ] ^= encrypt[ iidx ];
                ++iidx;
                ++istart;
                if( iidx >= encrypt.Length ) iidx = 0;
            }
        }
        /// <summary>
        /// Two uppercase hex digits per byte, so {0x0A, 0xFF} gives "0AFF"; null gives an empty
        /// string.
        /// </summary>
        private static string _HexString( byte[] bdata )
        {
            string sRet = string.Empty;
            if( bdata != null )
            {
                System.Text.StringBuilder result = new System.Text.StringBuilder();
                for( int i = 0; i < bdata.Length; i++ )
                {
                    result.Append( bdata[ i ].ToString( "X2" ) );
                }
                sRet = result.ToString();
            }
            return sRet;
        }

        static byte[] m_httpEncryptHeader = new byte[] { 0x00, 0x00, 0x00, 0x00 };
        static byte[] m_httpEncryptBody = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// Uses the same 18-byte header layout as Web.Encryption.Encrypt, then replaces the bytes
        /// with their hex text. Ten input bytes therefore end up as 56 ASCII bytes.
        /// </summary>
        public static void EncryptPostData( ref byte[] postData )
        {
            // encrypt with XOR
            int iShift = 18;
            int iLength0 = postData.Length;
            byte[] postData2 = new byte[ iLength0 + iShift ];
            Array.Copy( postData, 0, postData2, iShift, iLength0 );
            // Random start index into the body seed table, stored in bytes 0 and 1 so the reader
            // knows where the cycle began.
            int iRndVal = new System.Random().Next( m_httpEncryptBody.Length );
            postData2[ 0 ] = ( byte ) ( iRndVal & 0xFF );
            postData2[ 1 ] = ( byte ) ( iRndVal >> 8 );
            _Encrypt( postData2, iShift, postData2.Length, m_httpEncryptBody, iRndVal );

            // MD5
            var md5 = System.Security.Cryptography.MD5.Create();
            byte[] md5Hash = md5.ComputeHash( postData2, iShift, postData2.Length - iShift );
            Array.Copy( md5Hash, 0, postData2, 2, md5Hash.Length );

            // encrypt 18 byte header with XOR
            _Encrypt( postData2, 0, iShift, m_httpEncryptHeader, 0 );

            Array.Resize( ref postData, postData2.Length );
            Array.Copy( postData2, postData, postData2.Length );

            // hex data for ascii display
            string strEncrypt = _HexString( postData );

            // The caller's array is replaced by the ASCII hex text.
            postData = System.Text.Encoding.ASCII.GetBytes( strEncrypt );
        }

        public static bool DebugParam { get; set; }

        /// <summary>
        /// Handles console commands case-insensitively. It returns false for unknown verbs so
        /// another handler can take them.
        /// </summary>
        public static bool CommandHandler( string[] command )
        {
            string verb = command[ 0 ].ToLower();

            switch( verb )
            {

                case "webinfo":
                    Debug.Log( string.Format( "Web Service URL: {0}", m_sBaseURL ) );
                    // Shows N/A until a reply with a Date header has arrived.
                    Debug.Log( string.Format( "Server Time: {0}", isTimeSynced ? serverTime.ToString() : "N/A" ) );
                    break;

                case "setweburl":
                case "setweb":
                    // Requires exactly one argument, the new base URL.
                    if( command.Length == 2 )
                    {
                        m_sBaseURL = command[ 1 ];
                        Debug.Log( string.Format( "Web Service URL: {0}", m_sBaseURL ) );
                    }
                    else
                    {
                        Debug.Log( "Usage: SetWebURL [URL]" );
                    }
                    break;

                default:
                    return false;

            }

            return true;
        }
    }

    /// <summary>
    /// When we received response, we should create this class to handle it.
    /// </summary>
    public class CWebServiceResult
    {
        CJsonValue m_jsonValue = null;
        JSONObject m_jsonObject = null;
        object[] m_userData = null;

        byte[] m_binaryData = null;
        string m_error = string.Empty;

        public CWebServiceResult( string sJson, string error, params object[] userData )
        {
            // Parses the same text twice: into CJsonValue for typed lookups and into JSONObject
            // for the raw tree. binaryData stays null for results built by this constructor.
            _Create( new CJsonValue( sJson ), null, new JSONObject( sJson ), userData );
            m_error = error;
        }

        #region Properties

        public CJsonValue jsonValue{ get { return m_jsonValue; } }
        public JSONObject jsonObject{ get { return m_jsonObject; } }
        public object[] userData{ get { return m_userData; } }
        public byte[] binaryData{ get { return m_binaryData; } }
        public string errorCode{ get { return m_error; } }

        #endregion

        void _Create( CJsonValue jsonValue, byte[] byteData, JSONObject jso, params object[] userData )
        {
            // A null CJsonValue is replaced by an empty one so later Get calls never hit null.
            m_jsonValue = ( jsonValue == null ) ? new CJsonValue() : jsonValue;
            m_jsonObject = jso;
            m_userData = userData;
            m_binaryData = byteData;
        }

        public bool IsTimeoutOrNoConnection { get { return IsTimeout || IsNoConnection; } }
        /// <summary>
        /// These checks match exact error strings; "Disconnected from internet" is the text
        /// _Pretest produces.
        /// </summary>
        public bool IsTimeout { get { return IsError && m_error == "Timeout"; } }
        public bool IsNoConnection { get { return IsError && m_error == "Disconnected from internet"; } }
        public bool IsNoHost { get { return IsError && m_error == "couldn't connect to host"; } }
        public bool IsENETUNREACH { get { return IsError && m_error.Contains( "ENETUNREACH" ); } }

        /// <summary>
        /// Any non-empty error text counts as an error, even when the JSON body parsed.
        /// </summary>
        public bool IsError { get { return !string.IsNullOrEmpty( m_error ); } }

        /// <summary>
        /// Server result code from the "error" field, 0 when absent.
        /// </summary>
        public int ResultCode { get { return m_jsonValue.Get< int >( "error", 0 ); } }

        /// <summary>
        /// Reads the "error_id" field, 0 when absent.
        /// </summary>
        public int ContentID { get { return m_jsonValue.Get< int >( "error_id", 0 ); } }

        public override string ToString()
        {
            return string.Format( "JSON={0},Error={1}\nUserData=[{2}]", m_jsonValue, m_error, m_userData );
        }
    }
}
