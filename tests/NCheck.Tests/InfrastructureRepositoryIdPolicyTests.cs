using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using Sqlite = NCheck.Infastructure.Repositories.Ef.SQLite;
using Xunit;

namespace NCheck.Tests
{
    [Collection("InfrastructureRepository")]
    public class InfrastructureRepositoryIdPolicyTests
    {
        [Fact]
        public void PoliciesKeepTheirIdTypesAndATakenNameCannotBeInsertedAgain()
        {
            var repository = new Sqlite.IdRepository(InfrastructureRepositoryTestDb.NewConnectionString());
            var fingerOrCard = new IdPolicy { Name = "FingerOrCard", IdTypes = new List<IdentificationType> { IdentificationType.Fp, IdentificationType.RfidTag } };

            // The check goes by name: once the policy is added, the same name is refused even with
            // different id types.
            Assert.True(repository.CanInsertIdPolicy(fingerOrCard));
            Assert.True(repository.AddIdPolicy(fingerOrCard));
            Assert.True(repository.AddIdPolicy(new IdPolicy { Name = "Face", IdTypes = new List<IdentificationType> { IdentificationType.Face } }));

            // Id types read back in the order they were given.
            Assert.Equal(new[] { IdentificationType.Fp, IdentificationType.RfidTag }, repository.GetIdPoliciesByName("FingerOrCard").IdTypes);
            Assert.Equal(3, repository.GetIdPolicies().Count); // and the template's default policy
            Assert.False(repository.CanInsertIdPolicy(new IdPolicy { Name = "FingerOrCard", IdTypes = new List<IdentificationType>() }));
        }
    }
}
