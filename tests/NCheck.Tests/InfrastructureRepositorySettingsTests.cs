using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using Sqlite = NCheck.Infastructure.Repositories.Ef.SQLite;
using Xunit;

namespace NCheck.Tests
{
    [Collection("InfrastructureRepository")]
    public class InfrastructureRepositorySettingsTests
    {
        [Fact]
        public void SettingsAreWrittenOncePerKeyReadByChangeTimeAndTheFarFallsBackTo48()
        {
            var repository = new Sqlite.SettingsRepository(InfrastructureRepositoryTestDb.NewConnectionString());
            var monday = new DateTime(2026, 3, 2, 8, 0, 0);

            Assert.Equal(48, repository.GetFar(1, "GATE"));

            Assert.True(repository.SetSettings(new List<DbSetting>
            {
                new DbSetting { CustomerId = 1, SettingsKey = "STARTTIMEOFDAY", SettingsValue = "06:00", LastUpdatedDate = monday },
                new DbSetting { CustomerId = 1, SettingsKey = "IDLETIMEOUT", SettingsValue = "30", LastUpdatedDate = monday },
            }));
            Assert.True(repository.SetSettings(new List<DbSetting>
            {
                new DbSetting { CustomerId = 1, SettingsKey = "IDLETIMEOUT", SettingsValue = "45", LastUpdatedDate = monday.AddDays(1) },
            }));
            Assert.True(repository.SetFar(1, "GATE", 60));

            var all = repository.GetSettings(1, -1, null, DateTime.MinValue);
            Assert.Equal("45", all.Single(s => s.SettingsKey == "IDLETIMEOUT").SettingsValue);
            Assert.Equal(new List<string> { "IDLETIMEOUT" }, repository.GetSettings(1, -1, null, monday).Select(s => s.SettingsKey).ToList());
            Assert.Equal(60, repository.GetFar(1, "OFFICE"));

            // The notification body is kept under its own key and read back from there.
            Assert.True(repository.SetEmailNotificationBody(1, "Missed check-out"));
            Assert.True(repository.SetEmailNotificationBody(1, "Missed check-in"));
            Assert.Equal("Missed check-in", repository.GetEmailNotificationBody(1));
            Assert.Empty(repository.GetSettingByKeys(1, -1, null, "IsEmailNotificationEnabled"));
        }
    }
}
