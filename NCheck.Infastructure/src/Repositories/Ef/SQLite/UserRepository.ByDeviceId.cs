/*
 * Finds a user linked to a given device by login name, through the user-to-device link table. It
 * returns the mapped core user, or null when no link matches.
 */
using System;
using System.Linq;
using NCheck.Core.Model;
using NCheck.Infastructure.Interfaces.Repositories;
using System.Data.Entity;
using AutoMapper;
using AutoMapper.Internal;
using Neurotec.IO;
using Module.Utility;
using static System.String;

namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public partial class UserRepository : IUserRepository
    {
        public NCheck.Core.Model.User GetUserByDeviceId(string userName, long deviceId)
        {
            using (var ctx = GetContext())
            {
                // Upper-casing both names makes the login match ignore case. Include loads the
                // linked User in the same query, so the mapping below needs no lazy load.
                var userToDevice = ctx.UserToDevices.Include(x=>x.User).FirstOrDefault(x => x.DeviceId == deviceId && x.User.LoginName.ToUpper() == userName.ToUpper());
                return userToDevice != null ? Mapper.Map<NCheck.Core.Model.User>(userToDevice.User) : null;
            }
        }

    }
}
