namespace Ixsato.Licence.ClientServices.REST.Common;

/// <summary>
/// The answer of a request run by <see cref="RestClient"/>, read as T.
/// </summary>
public class RestResponse<T>
{
    public RestResponse(T data)
    {
        Data = data;
    }

    public T Data { get; }
}
