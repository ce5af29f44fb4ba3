namespace Ixsato.Licence.ClientServices.REST.Common;

/// <summary>
/// Request methods as the clients name them; each stands for the <see cref="HttpVerbs"/> of the same value.
/// </summary>
public enum Method
{
    GET = (int)HttpVerbs.Get,
    PUT = (int)HttpVerbs.Put,
    Post = (int)HttpVerbs.Post
}
