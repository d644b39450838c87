/*
 * Immutable result of a web request: URL, status code, error message and typed payload, set once
 * in the constructor and read through getters.
 */
using UnityEngine;
using System;
using UnityEngine.Networking;
namespace UWebRequest
{
    public class UWebResponse<T>
    {
        private string url;
        private T responseData;
        private long responseCode;
        private string errorMsg;

        /// <summary>
        /// True only for a non-empty errorMsg and blind to the status code, so callers such as
        /// ClientLog and FreshToken check ResponseCode for 200 separately.
        /// </summary>
        public bool isError
        {
            get
            {
                return !System.String.IsNullOrEmpty(errorMsg);
            }
        }

        public UWebResponse(string url, long code, string error, T data)
        {
            this.url = url;
            this.responseCode = code;
            this.responseData = data;
            this.errorMsg = error;
        }

        public string RequestURL
        {
            get
            {
                return url;
            }
        }

        public long ResponseCode
        {
            get
            {
                return responseCode;
            }
        }

        public string ErrorMsg
        {
            get
            {
                return errorMsg;
            }
        }

        public T GetResponseData()
        {
           return responseData;
        }
    }
}
