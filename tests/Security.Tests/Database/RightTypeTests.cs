using System.Reflection;
using Ixsato.Licence.Database.Enums;
using Xunit;

namespace Security.Tests.Database;

public class RightTypeTests
{
    [Fact]
    public void AdministrationRightsAreMarked()
    {
        foreach (var type in new[] { typeof(RightType), typeof(ApplicationRightType), typeof(OrganizationRightType), typeof(PackageRightType) })
        {
            var field = type.GetField("Administration")!;
            Assert.NotNull(field.GetCustomAttribute<AdministrationAttribute>());
        }
    }
}
