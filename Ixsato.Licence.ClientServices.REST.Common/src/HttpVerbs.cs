/*
 * Enumerates four HTTP request methods as named values.
 */
namespace Ixsato.Licence.ClientServices.REST.Common
{
  public enum HttpVerbs
  {
    /// <summary>
    /// Get is zero, so an unset HttpVerbs value means Get.
    /// </summary>
    Get,
    Post,
    Put,
    Delete
  }
}
