using UnityEngine;
using UnityEngine.Networking;

namespace UWebRequest
{
    /// <summary>
    /// 请求回调
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="response"></param>
    public delegate void UWebRequestCallback<T>(UWebResponse<T> response);
}

namespace Casual
{
    /// <summary>
    /// 请求回调
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="response"></param>
    public delegate void WebResponseHandler<T>(UWebRequest.UWebResponse<T> response);
}
