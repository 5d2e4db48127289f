using System;
using System.Data.SqlClient;
using AutoMapper;

namespace NCheck.Infastructure.Util
{
    public static class MapperHelper
    {
        private static bool _invited;
        public static void MapInit()
        {
            // Repeat calls return here, so Mapper.Initialize runs once per process; it replaces
            // the whole static configuration each time it runs.
            if (_invited) return;

            Mapper.Initialize(m =>
            {
                m.CreateMap<SqlDataReader, DateTime?>()
                    .ConvertUsing(x =>
                    {
                        // Every map reads only column 0 of the current row; the caller must have
                        // called Read first.
                        if (x[0] == null || x[0] is DBNull)
                            return null;
                        return (DateTime?)x.GetDateTime(0);
                    });

                m.CreateMap<SqlDataReader, DateTime>()
                    .ConvertUsing(x =>
                    {
                        // A null column yields the current time, so each call can return a
                        // different value.
                        if (x[0] == null || x[0] is DBNull)
                            return DateTime.Now;
                        return (DateTime) x.GetDateTime(0);
                    });

                m.CreateMap<SqlDataReader, decimal>()
                    .ConvertUsing(x =>
                    {
                        if (x[0] == null || x[0] is DBNull)
                            return 0;
                        return (decimal)x.GetDecimal(0);
                    });

                m.CreateMap<SqlDataReader, decimal?>()
                    .ConvertUsing(x =>
                    {
                        // Unlike the DateTime? map, a null column gives 0 rather than null, so
                        // callers cannot tell "no value" from zero.
                        if (x[0] == null || x[0] is DBNull)
                            return 0;
                        return (decimal?)x.GetDecimal(0);
                    });

                m.CreateMap<SqlDataReader, string>()
                    .ConvertUsing(x =>
                    {
                        if (x[0] == null || x[0] is DBNull)
                            return null;
                        // GetString throws if the column is not text; other types are not
                        // converted.
                        return (string) x.GetString(0);
                    });

                m.CreateMap<SqlDataReader, int>()
                    .ConvertUsing(x =>
                    {
                        if (x[0] == null || x[0] is DBNull)
                            return 0;
                        return (int)x.GetInt32(0);
                    });
            });

            _invited = true;
        }
    }
}
