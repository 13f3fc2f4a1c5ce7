/*
 * Builds a request string for the Pomelo client: a binary header with the request id and route,
 * read as Latin-1 text, followed by the message's JSON text.
 */
using SimpleJson;
using System;
using UnityEngine;

namespace Assets.Casino.Scripts.PomeloClient
{
    public class Protocol 
    {
        private const int HEADER = 5;
        public Protocol()
        {

        }

        public static string encode(int id, string route, JsonObject jsonObject)
        {
            // The route length is stored in one byte, so routes over 255 chars are refused.
            if (route.Length > 255)
            {
                throw new System.ArgumentException("route maxlength is overflow");
            }

            int byteArrayLength = HEADER + route.Length;
            byte[] msg = new byte[byteArrayLength];
            int offset = 0;

            // The id goes out big-endian in four bytes, then the route length, then each route
            // char as one byte. For example, id 1 with route "a.b" gives 00 00 00 01 03 followed
            // by the three chars. Convert.ToByte throws for any char above 255.
            msg[offset++] = System.Convert.ToByte(((id >> 24) & 0xFF));
            msg[offset++] = System.Convert.ToByte(((id >> 16) & 0xFF));
            msg[offset++] = System.Convert.ToByte(((id >> 8) & 0xFF));
            msg[offset++] = System.Convert.ToByte((id & 0xFF));
            msg[offset++] = System.Convert.ToByte((route.Length & 0xFF));
            var chars = route.ToCharArray();
            foreach (var c in chars)
            {
                msg[offset++] = System.Convert.ToByte(c);
            }

            string ret = "";
            try
            {
                // Latin-1 maps each byte to the char of the same value, so the header survives as
                // text. If this throws, the header is lost and only the JSON is returned.
                ret = System.Text.Encoding.Latin1.GetString(msg);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log(string.Format("Error in new Encoding.Latin1.GetString:{0}", e.Message));
            }
            
            return ret + jsonObject.ToString(); ;
            
        }           
    }
}
