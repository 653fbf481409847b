/*
 * Static helpers that read a network adapter's hardware address and scan delimited strings.
 * StringSplit tokenizes a line and hands quoted spans to StringReadUntil. StringReadUntilEx is a
 * bracket-aware scan that skips delimiters nested inside quotes or bracket pairs.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace GLib
{
    public static class Utility
    {


        /// <summary>
        /// Sets v to the default of V without reading d or k.
        /// </summary>
        public static void DictionaryGet<K, V>(Dictionary<K, V> d, K k, out V v)
        {
            v = default(V);
        }

        public static string GetCommandLine()
        {
            return Environment.CommandLine;
        }


        // get physical address
        public static string GetNetworkPhysicAddress(string sIP)
        {
            // Compares sIP with the text of each adapter's unicast addresses. Each matching
            // adapter appends its hardware address as uppercase two-digit hex, so bytes 00 1A give
            // "001A". No match returns empty, and several matches are concatenated.
            NetworkInterface[] networks = NetworkInterface.GetAllNetworkInterfaces();
            if (networks == null || networks.Length < 1)
                return string.Empty;
            string sValue = string.Empty;
            foreach (var netInf in networks)
            {
                bool bFound = false;
                IPInterfaceProperties properties = netInf.GetIPProperties();
                foreach (var IPaddress in properties.UnicastAddresses)
                {
                    string sIP0 = IPaddress.Address.ToString();
                    if (sIP0 == sIP)
                    {
                        bFound = true;
                    }
                }
                if (!bFound)
                    continue;

                PhysicalAddress address = netInf.GetPhysicalAddress();
                byte[] bytes = address.GetAddressBytes();
                for (int i = 0; i < bytes.Length; i++)
                {
                    sValue += bytes[i].ToString("X2");
                }
            }
            return sValue;
        }

        /// <summary>
        /// Read content by specific split char and return readed length
        /// </summary>
        public static string StringReadUntil(string s, int iStart, char sWord, ref int iEndPos)
        {
            // Copies characters from iStart until sWord or the end of the string. iEndPos receives
            // the delimiter's index, or s.Length when none is found. For example, "ab,c" from 0
            // with ',' returns "ab" and iEndPos 2.
            string sNow = string.Empty;
            int i = iStart;
            for (; i < s.Length; i++)
            {
                if (s[i] != sWord)
                    sNow += s[i];
                else
                    break;
            }
            iEndPos = i;
            return sNow;
        }

        public static string StringReadUntilEx(string s, int iStart, char sWord, ref int iEndPos)
        {
            // Each row holds the open char, close char, open count, close count and depth. Only
            // the depth column decides whether the scan is nested.
            char[][] za = new[] {
                new[] {
                        '"','"',(char)0,(char)0,(char)0
                    }
                ,new [] {
                        '{','}',(char)0,(char)0,(char)0
                    }
                ,new[]{
                        '[',']',(char)0,(char)0,(char)0
                    }
                ,new []{
                        '<','>',(char)0,(char)0,(char)0
                    }
                ,new []{
                        '(',')',(char)0,(char)0,(char)0
                    }
            };

            string sNow = string.Empty;
            int i = iStart;
            for (; i < s.Length; i++)
            {
                var pass = false;
                var ch = s[i];
                for (int n = 0; n < 5; n++)
                {
                    var sing_wo = true;
                    // The open and close quote are the same char, so while the quote depth is
                    // nonzero a quote is taken as closing, which toggles the quoted state.
                    if (n == 0 && za[n][4] != 0)
                        sing_wo = false;
                    if (ch == za[n][0] && sing_wo)
                    {
                        za[n][2]++;
                        za[n][4]++;
                    }
                    else if (ch == za[n][1])
                    {
                        za[n][3]++;
                        za[n][4]--;
                    }
                    else
                    { }
                    // An unmatched closing char drives depth negative, and that also counts as
                    // nested.
                    if (za[n][4] != 0)
                        pass = true;
                }

                // A delimiter inside any pair is kept and the scan goes on. At top level the scan
                // stops there and leaves the delimiter out. For example, "a(b,c),d" with ','
                // returns "a(b,c)" and iEndPos 6.
                if (ch != sWord || pass)
                    sNow += ch;
                if (ch == sWord)
                {
                    if (pass)
                        continue;
                    else
                        break;
                }
            }
            iEndPos = i;
            return sNow;
        }

        /// <summary>
        /// split a sentence
        /// </summary>
        public static string[] StringSplit(string s, char split_char)
        {
            // Splits on split_char and drops every space outside quotes, even inside a token, as
            // well as empty fields between adjacent separators. A span in single or double quotes
            // becomes one token verbatim. For example, "a, 'b,c' ,d" with ',' gives a, then b,c,
            // then d.
            List<string> kets = new List<string>();
            int iStart = 0;
            string key = string.Empty;
            bool bEnd = false;
            while (iStart < s.Length)
            {
                if (s[iStart] == '\'')
                {
                    int iEnd = 0;
                    key = StringReadUntil(s, iStart + 1, '\'', ref iEnd);
                    kets.Add(key);
                    key = string.Empty;
                    bEnd = false;
                    // iEnd is the closing quote's index, so stepping past it resumes after the
                    // quote. An unterminated quote takes the rest of the string and ends the loop.
                    iStart = iEnd;
                    iStart++;
                }
                else if (s[iStart] == '"')
                {
                    int iEnd = 0;
                    key = StringReadUntil(s, iStart + 1, '"', ref iEnd);
                    kets.Add(key);
                    key = string.Empty;
                    bEnd = false;
                    iStart = iEnd;
                    iStart++;
                }
                else if (s[iStart] == split_char)
                {
                    // bEnd marks that the current token has characters, so a separator only emits
                    // non-empty tokens.
                    if (bEnd)
                    {
                        bEnd = false;
                        kets.Add(key);
                    }
                    key = string.Empty;
                    iStart++;
                }
                else if (s[iStart] == ' ')
                {
                    iStart++;
                }
                else
                {
                    bEnd = true;
                    key += s[iStart];
                    iStart++;
                }
            }
            // Emits the last token, which has no separator after it.
            if (bEnd)
                kets.Add(key);
            return kets.ToArray();
        }

    }
}
