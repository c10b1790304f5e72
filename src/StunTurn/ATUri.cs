using System;
using System.Linq;

namespace CALBEREL.Atlas.StunTurn
{
    /// <summary>
    /// A STUN or TURN server URI: scheme ":" host [":" port] ["?transport=" udp|tcp] (TURN only).
    /// </summary>
    public class ATUri
    {
        /// <summary>
        /// The URI schemes.
        /// </summary>
        public enum UriKind
        {
            /// <summary>stun:</summary>
            StunUri,
            /// <summary>stuns:</summary>
            StunsUri,
            /// <summary>turn:</summary>
            TurnUri,
            /// <summary>turns:</summary>
            TurnsUri
        }

        private static readonly string[] s_schemes = { "stun", "stuns", "turn", "turns" };

        private readonly string m_transport;

        private ATUri(UriKind a_kind, string a_host, int a_port, string a_transport)
        {
            SchemeKind = a_kind;
            Host = a_host;
            Port = a_port;
            m_transport = a_transport;
        }

        /// <summary>The scheme.</summary>
        public UriKind SchemeKind { get; }

        /// <summary>The host name or address (IPv6 without brackets).</summary>
        public string Host { get; }

        /// <summary>The port (the scheme's default when the URI gives none).</summary>
        public int Port { get; }

        /// <summary>The scheme's default port: 3478, or 5349 for the TLS schemes.</summary>
        public int DefaultPort
        {
            get { return DefaultPortOf(SchemeKind); }
        }

        /// <summary>The URI in its full form, e.g. "stuns:host:5349".</summary>
        public string Uri
        {
            get { return $"{s_schemes[(int)SchemeKind]}:{(Host.Contains(':') ? "[" + Host + "]" : Host)}:{Port}" + (m_transport == null ? string.Empty : "?transport=" + m_transport); }
        }

        /// <summary>
        /// Parses a URI of any of the four schemes.
        /// </summary>
        public static bool TryParse(string a_uri, out ATUri a_result)
        {
            a_result = Parse(a_uri, false, (UriKind[])Enum.GetValues(typeof(UriKind)));
            return a_result != null;
        }

        /// <summary>
        /// Parses a URI of the given scheme.
        /// </summary>
        public static bool TryParse(string a_uri, UriKind a_kind, out ATUri a_result)
        {
            a_result = Parse(a_uri, false, new[] { a_kind });
            return a_result != null;
        }

        /// <summary>
        /// Parses a URI of one of the given schemes; with a_requirePort a URI without port fails.
        /// </summary>
        public static Tuple<bool, ATUri> TryParse(string a_uri, bool a_requirePort, UriKind[] a_kinds)
        {
            ATUri l_result = Parse(a_uri, a_requirePort, a_kinds);
            return Tuple.Create(l_result != null, l_result);
        }

        private static ATUri Parse(string a_uri, bool a_requirePort, UriKind[] a_kinds)
        {
            string l_text = (a_uri ?? string.Empty).Trim();
            int l_colon = l_text.IndexOf(':');
            if (l_colon < 0)
            {
                return null;
            }
            int l_scheme = Array.IndexOf(s_schemes, l_text.Substring(0, l_colon).ToLowerInvariant());
            if (l_scheme < 0 || !a_kinds.Contains((UriKind)l_scheme))
            {
                return null;
            }
            UriKind l_kind = (UriKind)l_scheme;
            string l_rest = l_text.Substring(l_colon + 1);
            string l_transport = null;
            int l_query = l_rest.IndexOf('?');
            if (l_query >= 0)
            {
                l_transport = l_rest.Substring(l_query + 1).ToLowerInvariant();
                l_rest = l_rest.Substring(0, l_query);
                if ((l_kind != UriKind.TurnUri && l_kind != UriKind.TurnsUri) || (l_transport != "transport=udp" && l_transport != "transport=tcp"))
                {
                    return null;
                }
                l_transport = l_transport.Substring("transport=".Length);
            }
            string l_host = l_rest, l_port = null;
            if (l_rest.StartsWith("["))
            {
                int l_end = l_rest.IndexOf(']');
                if (l_end < 0)
                {
                    return null;
                }
                l_host = l_rest.Substring(1, l_end - 1);
                string l_after = l_rest.Substring(l_end + 1);
                if (l_after.Length > 0)
                {
                    if (!l_after.StartsWith(":"))
                    {
                        return null;
                    }
                    l_port = l_after.Substring(1);
                }
                if (System.Uri.CheckHostName(l_host) != UriHostNameType.IPv6)
                {
                    return null;
                }
            }
            else
            {
                int l_last = l_rest.LastIndexOf(':');
                if (l_last >= 0)
                {
                    l_host = l_rest.Substring(0, l_last);
                    l_port = l_rest.Substring(l_last + 1);
                }
                UriHostNameType l_type = System.Uri.CheckHostName(l_host);
                if (l_type != UriHostNameType.Dns && l_type != UriHostNameType.IPv4)
                {
                    return null;
                }
            }
            int l_number = 0;
            if (l_port == null ? a_requirePort : (!l_port.All(char.IsDigit) || !int.TryParse(l_port, out l_number) || l_number < 1 || l_number > 65535))
            {
                return null;
            }
            return new ATUri(l_kind, l_host, l_port == null ? DefaultPortOf(l_kind) : l_number, l_transport);
        }

        private static int DefaultPortOf(UriKind a_kind)
        {
            return a_kind == UriKind.StunsUri || a_kind == UriKind.TurnsUri ? 5349 : 3478;
        }
    }
}
