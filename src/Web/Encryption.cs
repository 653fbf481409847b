/*
 * Scrambles a request body in place. It prepends an 18-byte header, XORs the body with a repeating
 * seed table from a random start, and stores that start and an MD5 of the scrambled body in the
 * header. It then XORs the header with its own seed table. _Encrypt does the cyclic XOR for both
 * passes.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using MiniJSON;
using UnityEngine;


namespace Web
{
    /************************************** Encryption **************************************/
    public static class Encryption
    {
        private static byte[] _EncryptHeaderSeeds = new byte[] { 0x00, 0x00, 0x00, 0x00 };
        private static byte[] _EncryptBodySeeds   = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        public static void Encrypt( ref byte[] data )
        {
            // Header layout: bytes 0 and 1 hold the start index, and bytes 2 to 17 hold the
            // 16-byte MD5 hash. A 10-byte input becomes 28 bytes.
            int iShift  = 18;
            int iLength = data.Length;

            byte[] temp = new byte[ iLength + iShift ];
            Array.Copy( data, 0, temp, iShift, iLength );

            // The start index lies in the range from 0 up to the body seed count and is written as
            // a low and a high byte.
            int iRndVal = new System.Random().Next( _EncryptBodySeeds.Length );
            temp[ 0 ] = ( byte ) ( iRndVal & 0xFF );
            temp[ 1 ] = ( byte ) ( iRndVal >> 8 );
            _Encrypt( temp, iShift, temp.Length, _EncryptBodySeeds, iRndVal );

            var md5     = MD5.Create();
            // The hash covers the body after the XOR, not the plain input.
            byte[] hash = md5.ComputeHash( temp, iShift, temp.Length - iShift );
            Array.Copy( hash, 0, temp, 2, hash.Length );

            _Encrypt( temp, 0, iShift, _EncryptHeaderSeeds, 0 );
            Array.Resize( ref data, temp.Length );
            Array.Copy( temp, data, temp.Length );
        }

        /// <summary>
        /// XORs encryptData from startIndex up to end with encryptSeeds, starting at seed idx and
        /// wrapping to 0 at the table's end.
        /// </summary>
        private static void _Encrypt( byte[] encryptData, int startIndex, int end, byte[] encryptSeeds, int idx )
        {
            while( startIndex < end ) {
                encryptData[ startIndex ] ^= encryptSeeds[ idx ];
                ++idx;
                ++startIndex;
                if( idx >= encryptSeeds.Length ) idx = 0;
            }
        }

        private static string _HexString( byte[] data )
        {
            string result = string.Empty;
            if( data != null )
            {
                StringBuilder s = new StringBuilder( ( data.Length * 2 ) + 2 );
                for( int i = 0; i < data.Length; i++ ) s.Append( data[ i ].ToString( "X2" ) );
                result = s.ToString();
            }
            return result;
        }
    }
}
