using System.Data.Entity.Core.Objects;
using NCheck.Core.Model;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    /// <summary>
    /// Property pattern is used becuase of it's simple and intuitive.
    /// </summary>
    public class MediaFormatSqlServer
    {
        /// <summary>
        /// Together with MediaFormatIndex this places the format within its peripheral.
        /// </summary>
        public long PeripheralId { get; set; }

        public long MediaFormatIndex { get; set; }

        public string Description { get; set; }

        public long MediaFormatId { get; set; }

        /// <summary>
        /// Virtual so Entity Framework can load the peripheral lazily.
        /// </summary>
        public virtual PeripheralSqlServer PeripheralSqlServer { get; set; }
    }
}
