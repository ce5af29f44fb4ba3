/*
 * HTTP methods the API layer can name: GET, POST, PUT and DELETE.
 */
namespace Ixsato.Licence.Client.Infrastructure.Api.Http;

public enum HttpVerbs
{
    GET,
    POST,
    PUT,
    DELETE
}
