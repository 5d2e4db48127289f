using System;
using System.IO;
using Xunit;

namespace NCheck.Tests
{
    // The repositories keep their connection string in a static field (the last one constructed wins), so the
    // repository tests run one after another.
    [CollectionDefinition("InfrastructureRepository")]
    public class InfrastructureRepositoryCollection
    {
    }

    /// <summary>
    /// A fresh SQLite file copied from the template database that part 005 ships
    /// (ServiceTechnology.EngineProp.Task.db beside the assemblies), and the EntityClient connection
    /// string the repositories are constructed with.
    /// </summary>
    internal static class InfrastructureRepositoryTestDb
    {
        internal static string NewConnectionString()
        {
            var template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceTechnology.EngineProp.Task.db");
            // Beside the test assemblies, so the files go with the build output rather than pile up in /tmp.
            var folder = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "databases")).FullName;
            var path = Path.Combine(folder, "ncheck-" + Guid.NewGuid().ToString("N") + ".db");
            File.Copy(template, path);
            return "metadata=res://*/NCheckModel.csdl|res://*/NCheckModel.ssdl|res://*/NCheckModel.msl;" +
                   "provider=System.Data.SQLite.EF6;provider connection string=\"data source=" + path + "\"";
        }
    }
}
