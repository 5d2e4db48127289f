using System;
using System.IO;

namespace NCheck.Infastructure.Service
{
    public partial class LocalWebHostingService
    {
        public Stream AdminLogin(Stream input) { throw new NotImplementedException(); }
        public Stream UserLogin(Stream input) { throw new NotImplementedException(); }
        public Stream UserPage(string userName, string userLang) { throw new NotImplementedException(); }
        public Stream SaveEmail(Stream input) { throw new NotImplementedException(); }
        public Stream GetUsersActivites(Stream input) { throw new NotImplementedException(); }
    }
}
