using System.Linq;
using NCheck.Core.Model;
using Sqlite = NCheck.Infastructure.Repositories.Ef.SQLite;
using Xunit;

namespace NCheck.Tests
{
    [Collection("InfrastructureRepository")]
    public class InfrastructureRepositoryCustomerTests
    {
        [Fact]
        public void CustomersAreAddedReadAndPagedAndAnUnknownIdIsNotRemoved()
        {
            var repository = new Sqlite.CustomerRepository(InfrastructureRepositoryTestDb.NewConnectionString());
            long first, second;

            Assert.True(repository.AddCustomer(new Customer { Name = "North", Description = "first site" }, out first));
            Assert.True(repository.AddCustomer(new Customer { Name = "South" }, out second));

            Assert.Equal("first site", repository.GetCustomer(first).Description);
            // The template database already holds the customer "Default", so it comes first.
            Assert.Equal(new[] { "Default", "North", "South" }, repository.GetRangeById(0, 10).Select(c => c.Name));
            // Starting at 2 of the three customers leaves only one.
            Assert.Single(repository.GetRangeById(2, 10));
            // An id past the last customer gives false rather than an exception.
            Assert.False(repository.RemoveCustomer(second + 100));
        }
    }
}
