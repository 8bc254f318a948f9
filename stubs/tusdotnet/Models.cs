// Stand-in for tusdotnet: configuration, metadata, concatenation and expiration models.
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.AspNetCore.Http;
using tusdotnet.Interfaces;
using tusdotnet.Models.Configuration;
using tusdotnet.Models.Expiration;

namespace tusdotnet.Models
{
    public class DefaultTusConfiguration
    {
        public ITusStore Store { get; set; }

        /// <summary>
        /// The path that the tus endpoint answers on; file URLs are this path plus "/" and the id.
        /// </summary>
        public string UrlPath { get; set; }

        public Events Events { get; set; }

        public ExpirationBase Expiration { get; set; }
    }

    /// <summary>
    /// One value of the Upload-Metadata header: key and Base64 value.
    /// </summary>
    public class Metadata
    {
        private readonly byte[] value;

        private Metadata(byte[] value)
        {
            this.value = value;
        }

        public bool HasEmptyValue => value.Length == 0;

        public byte[] GetBytes() => (byte[])value.Clone();

        public string GetString(Encoding encoding) => encoding.GetString(value);

        /// <summary>
        /// Parses "key base64,key2 base64,...". Returns null for a malformed header.
        /// </summary>
        public static Dictionary<string, Metadata> Parse(string header)
        {
            var result = new Dictionary<string, Metadata>();
            if (string.IsNullOrEmpty(header))
            {
                return result;
            }

            foreach (var pair in header.Split(','))
            {
                var parts = pair.Trim().Split(' ');
                if (parts.Length > 2 || parts[0].Length == 0 || result.ContainsKey(parts[0]))
                {
                    return null;
                }

                try
                {
                    result.Add(parts[0], new Metadata(parts.Length == 2 ? Convert.FromBase64String(parts[1]) : new byte[0]));
                }
                catch (FormatException)
                {
                    return null;
                }
            }

            return result;
        }
    }
}

namespace tusdotnet.Models.Concatenation
{
    /// <summary>
    /// The Upload-Concat header of a creation request.
    /// </summary>
    public abstract class FileConcat
    {
    }

    /// <summary>
    /// "Upload-Concat: partial": a part of a later concatenated upload.
    /// </summary>
    public class FileConcatPartial : FileConcat
    {
    }
}

namespace tusdotnet.Models.Expiration
{
    public abstract class ExpirationBase
    {
        protected ExpirationBase(TimeSpan timeout)
        {
            Timeout = timeout;
        }

        public TimeSpan Timeout { get; }
    }

    /// <summary>
    /// Incomplete uploads expire this long after their creation.
    /// </summary>
    public class AbsoluteExpiration : ExpirationBase
    {
        public AbsoluteExpiration(TimeSpan timeout)
            : base(timeout)
        {
        }
    }
}
