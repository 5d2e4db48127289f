using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using Sqlite = NCheck.Infastructure.Repositories.Ef.SQLite;
using Xunit;

namespace NCheck.Tests
{
    [Collection("InfrastructureRepository")]
    public class InfrastructureRepositoryUserGroupTests
    {
        [Fact]
        public void UsersMoveIntoOneGroupAndAttachingThemAgainChangesNothing()
        {
            var connectionString = InfrastructureRepositoryTestDb.NewConnectionString();
            var groups = new Sqlite.UserGroupRepository(connectionString);
            var users = new Sqlite.UserRepository(connectionString);
            long everyone, day, night, anna, ben;
            bool duplicateLogin, duplicateCode;
            users.AddUser(new User { CustomerId = 1, LoginName = "anna", StringField1 = "E1" }, out anna, out duplicateLogin, out duplicateCode);
            users.AddUser(new User { CustomerId = 1, LoginName = "ben", StringField1 = "E2" }, out ben, out duplicateLogin, out duplicateCode);

            // The all-users group comes with the template and is found by its role, not by a fixed
            // id.
            everyone = groups.GetUserGroupByRole(UserGroupRole.AllCommonUsers).UserGroupId; // the template's all-users group
            Assert.True(groups.AddUserGroup(new UserGroup { CustomerId = 1, Name = "Day" }, out day));
            Assert.True(groups.AddUserGroup(new UserGroup { CustomerId = 1, Name = "Night" }, out night));
            // With false, the users stay in their other groups.
            Assert.True(groups.AttachUsers(everyone, new List<long> { anna, ben }, false));
            Assert.True(groups.AttachUsers(day, new List<long> { anna, ben }, false));

            // With true, the users leave their other groups: Day is emptied, while the all-users
            // group keeps both, as the lines below show.
            Assert.True(groups.AttachUsers(night, new List<long> { anna, ben }, true));

            // Sorted here because the order of the returned ids is not part of what is checked.
            Assert.Equal(new List<long> { anna, ben }, groups.GetUserGroupUserIds(new List<long> { night }).OrderBy(id => id).ToList());
            Assert.Empty(groups.GetUserGroupUserIds(new List<long> { day }));
            Assert.Equal(2, groups.GetUserGroupUserIds(new List<long> { everyone }).Count);
            // Attaching users who are already members gives false.
            Assert.False(groups.AttachUsers(night, new List<long> { anna, ben }, false));
        }

        [Fact]
        public void AUserIsFoundByLoginNameInAnyCaseAndTheNameIsThenTaken()
        {
            var connectionString = InfrastructureRepositoryTestDb.NewConnectionString();
            var groups = new Sqlite.UserGroupRepository(connectionString);
            var users = new Sqlite.UserRepository(connectionString);
            long anna;
            bool duplicateLogin, duplicateCode;
            users.AddUser(new User { CustomerId = 1, LoginName = "anna", StringField1 = "E1" }, out anna, out duplicateLogin, out duplicateCode);

            // "Anna" finds the user added as "anna".
            Assert.Equal(anna, groups.GetUsersByUserName("Anna", new List<long>()).Single().UserId);
            // Uniqueness also ignores case, so "ANNA" is taken while "ben" is free.
            Assert.False(groups.IsUniqueUserName(1, "ANNA"));
            Assert.True(groups.IsUniqueUserName(1, "ben"));
        }
    }
}
