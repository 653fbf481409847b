// Stand-in for UnityEngine.WWWForm: form fields posted by WWW, url-encoded, or multipart when binary data is added.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<string> m_names = new List<string>();
        private readonly List<byte[]> m_values = new List<byte[]>();
        private readonly List<string> m_fileNames = new List<string>();
        private readonly List<string> m_types = new List<string>();
        private readonly string m_boundary = "----UnityFormBoundary" + Guid.NewGuid().ToString("N");
        private bool m_multipart;

        public void AddField(string fieldName, string value)
        {
            Add(fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, "text/plain; charset=\"utf-8\"");
        }

        /// <summary>
        /// Unity names the file after the field (with .dat, or .png for PNG data) and takes the
        /// file name and MIME type as optional arguments. This stub always sends file.dat as
        /// application/octet-stream.
        /// </summary>
        public void AddBinaryData(string fieldName, byte[] contents)
        {
            m_multipart = true;
            Add(fieldName, contents, "file.dat", "application/octet-stream");
        }

        private void Add(string name, byte[] value, string fileName, string type)
        {
            m_names.Add(name);
            m_values.Add(value);
            m_fileNames.Add(fileName);
            m_types.Add(type);
        }

        public Hashtable headers
        {
            get
            {
                Hashtable result = new Hashtable();
                result["Content-Type"] = m_multipart ? "multipart/form-data; boundary=\"" + m_boundary + "\"" : "application/x-www-form-urlencoded";
                return result;
            }
        }

        public byte[] data
        {
            get
            {
                MemoryStream stream = new MemoryStream();
                if (!m_multipart)
                {
                    for (int i = 0; i < m_names.Count; i++)
                    {
                        string pair = (i > 0 ? "&" : "") + WebUtility.UrlEncode(m_names[i]) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(m_values[i]));
                        byte[] bytes = Encoding.UTF8.GetBytes(pair);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                    return stream.ToArray();
                }
                for (int i = 0; i < m_names.Count; i++)
                {
                    string head = "--" + m_boundary + "\r\nContent-Type: " + m_types[i] + "\r\nContent-disposition: form-data; name=\"" + m_names[i] + "\""
                        + (m_fileNames[i] != null ? "; filename=\"" + m_fileNames[i] + "\"" : "") + "\r\n\r\n";
                    byte[] headBytes = Encoding.UTF8.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(m_values[i], 0, m_values[i].Length);
                    stream.Write(new byte[] { 13, 10 }, 0, 2);
                }
                byte[] tail = Encoding.UTF8.GetBytes("--" + m_boundary + "--\r\n");
                stream.Write(tail, 0, tail.Length);
                return stream.ToArray();
            }
        }
    }
}
