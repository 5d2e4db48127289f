using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using Sqlite = NCheck.Infastructure.Repositories.Ef.SQLite;
using Xunit;

namespace NCheck.Tests
{
    [Collection("InfrastructureRepository")]
    public class InfrastructureRepositoryUserTests
    {
        [Fact]
        public void UsersKeepTheirIdentificationRecordsAndATakenLoginNameIsRefused()
        {
            var repository = new Sqlite.UserRepository(InfrastructureRepositoryTestDb.NewConnectionString());
            long anna, ben, copy;
            bool duplicateLogin, duplicateCode;

            Assert.True(repository.AddUser(new User { CustomerId = 1, LoginName = "anna", FirstName = "Anna", EmailAddress = "anna@example.org", StringField1 = "E1" }, out anna, out duplicateLogin, out duplicateCode));
            Assert.True(repository.AddUser(new User { CustomerId = 1, LoginName = "ben", FirstName = "Ben", StringField1 = "E2" }, out ben, out duplicateLogin, out duplicateCode));
            Assert.True(repository.AddIdentificationRecords(new List<IdentificationRecord>
            {
                new IdentificationRecord { Id = -1, UserId = anna, IdType = IdentificationType.RfidTag, IdentificationValue = new byte[] { 1, 2 }, UnidentifiedId = -1 },
                new IdentificationRecord { Id = -1, UserId = anna, IdType = IdentificationType.Password, IdentificationValue = new byte[] { 3 }, UnidentifiedId = -1 },
            }));

            Assert.Equal("anna@example.org", repository.GetUserByUserName("ANNA").EmailAddress);
            Assert.Equal(new List<IdentificationType> { IdentificationType.RfidTag, IdentificationType.Password }, repository.GetIdentificationRecords(anna, false, IdentificationType.NotDefined).Select(r => r.IdType).ToList());
            Assert.Equal(new byte[] { 1, 2 }, repository.GetIdentificationRecords(anna, true, IdentificationType.RfidTag).Single().IdentificationValue);
            Assert.Null(repository.GetIdentificationRecords(ben, false, IdentificationType.NotDefined));

            Assert.False(repository.AddUser(new User { CustomerId = 1, LoginName = "Anna", StringField1 = "E3" }, out copy, out duplicateLogin, out duplicateCode));
            Assert.True(duplicateLogin);

            // Each customer's admin keeps a web password of its own: detaching customer 2's leaves customer 1's.
            long carl;
            Assert.True(repository.AddUser(new User { CustomerId = 2, LoginName = "carl", FirstName = "Carl", StringField1 = "E4" }, out carl, out duplicateLogin, out duplicateCode));
            Assert.True(repository.AddIdentificationRecords(new List<IdentificationRecord> { new IdentificationRecord { Id = -1, UserId = anna, IdType = IdentificationType.WebUiAdminPassword, IdentificationValue = new byte[] { 4 }, UnidentifiedId = -1 } }));
            Assert.False(repository.HasWebUiPasswrodForAdmin(2));
            Assert.True(repository.AddIdentificationRecords(new List<IdentificationRecord> { new IdentificationRecord { Id = -1, UserId = carl, IdType = IdentificationType.WebUiAdminPassword, IdentificationValue = new byte[] { 5 }, UnidentifiedId = -1 } }));
            Assert.True(repository.RemoveWebIdentificationRecords("2"));
            Assert.Null(repository.GetIdentificationRecords(carl, false, IdentificationType.WebUiAdminPassword));
            Assert.Equal(new byte[] { 4 }, repository.GetIdentificationRecords(anna, false, IdentificationType.WebUiAdminPassword).Single().IdentificationValue);
            Assert.False(repository.HasWebUiPasswrodForAdmin(2));
            Assert.True(repository.HasWebUiPasswrodForAdmin(1));
        }
    }
}
