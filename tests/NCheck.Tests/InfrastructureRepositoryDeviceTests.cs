using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Core.Model;
using Sqlite = NCheck.Infastructure.Repositories.Ef.SQLite;
using Xunit;

namespace NCheck.Tests
{
    [Collection("InfrastructureRepository")]
    public class InfrastructureRepositoryDeviceTests
    {
        [Fact]
        public void DevicesAreFoundByCodeAndKeepTheirPeripheralsAttachedOnce()
        {
            var repository = new Sqlite.DeviceRepository(InfrastructureRepositoryTestDb.NewConnectionString());
            var now = new DateTime(2026, 3, 2, 8, 0, 0);
            long gate, office, reader, camera;

            Assert.True(repository.AddDevice(new Device { CustomerId = 1, DeviceCode = "GATE", Description = "Gate", CreatedDate = now, ModifiedDate = now }, out gate));
            Assert.True(repository.AddDevice(new Device { CustomerId = 1, DeviceCode = "OFFICE", Description = "Office", CreatedDate = now, ModifiedDate = now }, out office));
            Assert.True(repository.AddPeripheral(new Peripheral { HardwareId = "HW-1", Name = "Card reader", Capability = IdentificationType.RfidTag, ConnectedDate = now }, out reader));
            Assert.True(repository.AddPeripheral(new Peripheral { HardwareId = "HW-2", Name = "Camera", Capability = IdentificationType.Face, ConnectedDate = now }, out camera));

            Assert.True(repository.AttachPeripheral(gate, reader));
            Assert.True(repository.AttachPeripheral(gate, camera));
            Assert.True(repository.AttachPeripheral(gate, camera));

            Assert.Equal(office, repository.GetDeviceByCode(1, "OFFICE").DeviceId);
            Assert.Null(repository.GetDeviceByCode(1, "OFF"));
            Assert.Equal("OFFICE", repository.GetDevice(office).DeviceCode);
            Assert.Equal(new List<string> { "Card reader", "Camera" }, repository.GetAttachedPeripherals(gate).Select(p => p.Name).ToList());
            Assert.Empty(repository.GetAttachedPeripherals(office));
            Assert.Equal("HW-2", repository.GetPeripheralByHardwareId("HW-2").HardwareId);
            Assert.False(repository.HasPeripheral(camera + 100));
        }

        [Fact]
        public void RemovingADeviceRemovesEveryPairingAndExecutableOfItsPeripherals()
        {
            var connectionString = InfrastructureRepositoryTestDb.NewConnectionString();
            var repository = new Sqlite.DeviceRepository(connectionString);
            var settings = new Sqlite.SettingsRepository(connectionString);
            var now = new DateTime(2026, 3, 2, 8, 0, 0);
            long gate, reader, camera, pair, exe;

            Assert.True(repository.AddDevice(new Device { CustomerId = 1, DeviceCode = "GATE", Description = "Gate", CreatedDate = now, ModifiedDate = now }, out gate));
            Assert.True(repository.AddPeripheral(new Peripheral { HardwareId = "HW-1", Name = "Card reader", Capability = IdentificationType.RfidTag, ConnectedDate = now }, out reader));
            Assert.True(repository.AddPeripheral(new Peripheral { HardwareId = "HW-2", Name = "Camera", Capability = IdentificationType.Face, ConnectedDate = now }, out camera));
            Assert.True(repository.AttachPeripheral(gate, reader));
            Assert.True(repository.AttachPeripheral(gate, camera));
            // The reader is paired both ways with the camera, and starts two programs.
            Assert.True(repository.PutPeripheralPair(new PeripheralPair { DeviceId = gate, FromDeviceId = reader, ToDeviceId = camera, CreatedDate = now }, out pair));
            Assert.True(repository.PutPeripheralPair(new PeripheralPair { DeviceId = gate, FromDeviceId = camera, ToDeviceId = reader, CreatedDate = now }, out pair));
            foreach (var path in new[] { "/opt/door/open", "/opt/door/log" })
            {
                Assert.True(settings.AddExternalExecutable(new ExternalExecutable { Description = path, ExecutablePath = path, CustomerId = 1, ClientCode = "GATE", TaskId = 1, EventId = 1, PeripheralId = reader, LastUpdatedTime = now }, out exe));
            }

            Assert.True(repository.RemoveDevice(gate));

            Assert.False(repository.IsPairedPeripheral(reader));
            Assert.False(repository.IsPairedPeripheral(camera));
            Assert.Empty(settings.GetExecutableRangeById("GATE", 0, -1));
        }

        [Fact]
        public void ASessionKeepsTheActivatedStatusSetOnIt()
        {
            var sessions = new Sqlite.SessionRepository(InfrastructureRepositoryTestDb.NewConnectionString());
            var now = new DateTime(2026, 3, 2, 8, 0, 0);
            long session;

            Assert.True(sessions.AddSession(new Session { CustomerId = 1, DeviceId = 1, StartTime = now, TimeStamp = now, IsActive = true }, out session));
            Assert.True(sessions.SetActivatedStatus(session, false));
            Assert.False(sessions.GetSession(session).IsActive);
        }
    }
}
