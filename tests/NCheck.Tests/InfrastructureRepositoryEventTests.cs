using System;
using System.Linq;
using NCheck.Core.Model;
using Sqlite = NCheck.Infastructure.Repositories.Ef.SQLite;
using Xunit;

namespace NCheck.Tests
{
    [Collection("InfrastructureRepository")]
    public class InfrastructureRepositoryEventTests
    {
        [Fact]
        public void EventsAreStoredWithTheirTimesAndFlagAndAnUnknownIdIsNotRemoved()
        {
            var repository = new Sqlite.EventRepository(InfrastructureRepositoryTestDb.NewConnectionString());
            var start = new DateTime(2026, 3, 2, 8, 0, 0);
            long checkIn, checkOut;

            Assert.True(repository.AddEvent(new Event { Description = "Check in", StartTime = start, EndTime = start.AddHours(1), Editable = true, CreatedDate = start }, out checkIn));
            Assert.True(repository.AddEvent(new Event { Description = "Check out", StartTime = start.AddHours(8), EndTime = start.AddHours(9), CreatedDate = start }, out checkOut));

            var stored = repository.GetEvent(checkIn);
            Assert.Equal(start, stored.StartTime);
            Assert.True(stored.Editable);
            Assert.False(repository.GetEvent(checkOut).Editable);
            // The template's default events, then the two added.
            Assert.Equal(new[] { "Check in", "Check out", "Check in", "Check out" }, repository.GetAllEvents().Select(e => e.Description));
            Assert.False(repository.RemoveEvent(checkOut + 100));

            // A repository built later on another database leaves this one on its own.
            var other = new Sqlite.EventRepository(InfrastructureRepositoryTestDb.NewConnectionString());
            Assert.Equal(4, repository.GetAllEvents().Count);
            Assert.Equal(2, other.GetAllEvents().Count);
        }
    }
}
