/*
 * Checks the two-way mapping between ApiResponseException, the error payload with type, status,
 * message and Datas, and the ApiException subclasses. ApiException.FromResponse chooses a subclass
 * and builds its message from the ExceptionType, taking Datas entries where that type's text needs
 * them. CreateResponse and ApiResponseException.FromException turn exceptions back into payloads.
 * Types with no mapped factory, and a null payload, fall back to ApiClientException or
 * ApiServerException according to the status code, and a factory that reads a key absent from
 * Datas throws.
 */
using System.Net;
using System.Reflection;
using Ixsato.Licence.Services.Exceptions;
using Xunit;

namespace Security.Tests.Services;

public class ApiExceptionTests
{
    /// <summary>
    /// Builds a payload; message and datas default to null.
    /// </summary>
    private static ApiResponseException Response(ExceptionType type, HttpStatusCode status, string? message = null, Dictionary<string, object>? datas = null)
        => new() { Type = type, StatusCode = status, Message = message, Datas = datas };

    [Fact]
    public void ServerErrorResponseMapsToTheExceptionItsTypeNames()
    {
        // The Path entry is put into the message: api/licence becomes "api/licence not found."
        var notFound = ApiException.FromResponse(Response(ExceptionType.NotFoundException_Default, HttpStatusCode.NotFound, datas: new() { ["Path"] = "api/licence" }));
        Assert.IsType<ApiNotFoundException>(notFound);
        Assert.Equal("api/licence not found.", notFound.Message);
        Assert.Equal(ExceptionType.NotFoundException_Default, notFound.ExceptionType);
        Assert.Equal(HttpStatusCode.NotFound, notFound.StatusCode);

        // A message given in the payload is kept as it is.
        var email = ApiException.FromResponse(Response(ExceptionType.BadRequestException_InvalidEmail, HttpStatusCode.BadRequest, "Email 'x' is invalid."));
        Assert.IsType<ApiBadRequestException>(email);
        Assert.Equal("Email 'x' is invalid.", email.Message);

        var datas = new Dictionary<string, object> { ["UnexpectedRoles"] = new[] { "Client" } };
        // With no message the type's fixed text is used, and the same Datas dictionary instance is
        // carried on.
        var role = ApiException.FromResponse(Response(ExceptionType.UnauthorizedException_InvalidTargetUserRole, HttpStatusCode.Unauthorized, null, datas));
        Assert.IsType<ApiUnauthorizedException>(role);
        Assert.Equal("Your action is unauthorized.", role.Message);
        Assert.Same(datas, role.Datas);
        Assert.Equal(HttpStatusCode.Unauthorized, role.CreateResponse().StatusCode);
    }

    [Fact]
    public void ExceptionMapsBackToAnErrorResponseTheClientReads()
    {
        // The method name goes into Datas under MethodName and the reason into the message.
        var response = ApiInternalServerErrorException.MethodError("disk full", "Connect").CreateResponse();
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Equal(ExceptionType.InternalServerErrorException_MethodError, response.Type);
        Assert.Equal("Connect", response.Datas!["MethodName"]);

        var back = ApiException.FromResponse(response);
        Assert.IsType<ApiInternalServerErrorException>(back);
        // Read back, the message is rebuilt from both: Server error: disk full in Connect.
        Assert.Equal("Server error: disk full in Connect", back.Message);

        var noLicence = ApiNotFoundException.NoLicence().CreateResponse();
        Assert.Equal((HttpStatusCode.NotFound, ExceptionType.NotFoundException_NoLicence), (noLicence.StatusCode, noLicence.Type));

        // Any other exception becomes a 500 MethodError payload that keeps its message; read back,
        // the method shows as UnknownSource.
        var fromException = ApiResponseException.FromException(new InvalidOperationException("boom"));
        Assert.Equal((HttpStatusCode.InternalServerError, ExceptionType.InternalServerErrorException_MethodError, "boom"), (fromException.StatusCode, fromException.Type, fromException.Message));
        Assert.Equal("Server error: boom in UnknownSource", ApiException.FromResponse(fromException).Message);
    }

    [Fact]
    public void BadRequestWithoutMessageTakesTheTextOfItsType()
    {
        // No message, so the default bad-request text is used.
        Assert.Equal("An error occurred while processing this request.", ApiException.FromResponse(Response(ExceptionType.BadRequestException_Default, HttpStatusCode.BadRequest)).Message);
        var invalidAccount = ApiBadRequestException.InvalidAccount().CreateResponse();
        Assert.Equal((HttpStatusCode.BadRequest, ExceptionType.BadRequestException_InvalidAccount, "Invalid account."), (invalidAccount.StatusCode, invalidAccount.Type, invalidAccount.Message));
    }

    [Fact]
    public void UnknownOrMissingResponseGivesClientOrServerExceptionByStatus()
    {
        // InternalServerError has no specific factory, so the status decides: 409 gives a client
        // exception whose message quotes the code.
        var client = ApiException.FromResponse(Response(ExceptionType.InternalServerError, HttpStatusCode.Conflict));
        Assert.IsType<ApiClientException>(client);
        Assert.Equal("Client Error [Code:409]", client.Message);
        Assert.Equal(HttpStatusCode.Conflict, client.StatusCode);

        // 502 gives a server exception that keeps the payload message and maps back to the
        // InternalServerError type.
        var server = ApiException.FromResponse(Response(ExceptionType.InternalServerError, HttpStatusCode.BadGateway, "gateway down"));
        Assert.IsType<ApiServerException>(server);
        Assert.Equal("gateway down", server.Message);
        Assert.Equal(ExceptionType.InternalServerError, server.CreateResponse().Type);

        // A null payload yields a server exception.
        Assert.IsType<ApiServerException>(ApiException.FromResponse(null!));
        // Status 600, outside the usual range, still yields a client exception.
        Assert.IsType<ApiClientException>(ApiException.Default((HttpStatusCode)600, null));
    }

    [Fact]
    public void FactoryThatReadsMissingDatasFails()
    {
        // Empty Datas lacks the MethodName key; the KeyNotFoundException arrives wrapped in
        // TargetInvocationException, as it does for a method invoked by reflection.
        var error = Assert.Throws<TargetInvocationException>(() => ApiException.FromResponse(Response(ExceptionType.InternalServerErrorException_MethodError, HttpStatusCode.InternalServerError, datas: new())));
        Assert.IsType<KeyNotFoundException>(error.InnerException);
    }

    [Fact]
    public void InvalidTargetUserRoleWithoutRolesNamesEveryRole()
    {
        var error = ApiUnauthorizedException.InvalidTargetUserRole();
        // With no roles given, all five role names are joined with ", or ".
        Assert.Equal("You cannot perform this action on an user with role SuperAdministrator, or Administrator, or Developper, or Commercial, or Client.", error.Message);
        Assert.Equal(ExceptionType.UnauthorizedException_InvalidTargetUserRole, error.ExceptionType);
        Assert.Equal(5, ((IEnumerable<string>)error.Datas!["UnexpectedRoles"]).Count());
    }
}
