/*
 * Manages operator accounts in the Manager table and a remembered-login file. Passwords are stored
 * as DESEncrypt.MD5Encrypt hashes made with a per-user salt. Each database method opens its own
 * BaseEntities context and disposes it before returning. Login hashes the given password with the
 * stored salt and compares the result. InsertOrUpdate creates the salt only for new rows.
 * RememberPassword and GetPassword are a write/read pair over a single file holding an encrypted
 * JSON tuple.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Common;
using DAL.DataContext;
using Newtonsoft.Json;
namespace DAL
{
    public static class UserManage
    {
        public static Manager Login(string userName, string password)
        {
            // Empty or null credentials return null before any query runs.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
                return null;
            using (var entity = BaseEntities.Create())
            {
                // SingleOrDefault throws InvalidOperationException if more than one row has this
                // userName, instead of returning null.
                var user = entity.Manager.SingleOrDefault(p => p.userName == userName);
                // A row with no salt is rejected outright, so such an account can never log in.
                if (user == null || string.IsNullOrEmpty(user.salt))
                    return null;
                // Hashing the input with the row's own salt is what makes the comparison
                // meaningful; comparing the raw input would always fail.
                password = DESEncrypt.MD5Encrypt(password, user.salt);
                if (user.password != password)
                    return null;
                return user;
            }

        }

        public static void ChangePassword(long userId,string password)
        {
            using (var entity = BaseEntities.Create())
            {
                var user = entity.Manager.SingleOrDefault(p => p.id == userId);
                if(user != null)
                {
                    user.password = DESEncrypt.MD5Encrypt(password, user.salt);
                }
                // Runs even when no user matched; in that case there are no pending changes and
                // nothing is written.
                entity.SaveChanges();
            }
        }

        public static void InsertOrUpdate(int userId, string userName, string realName, string password, decimal maxDiscount, string token)
        {
            using (var entity = BaseEntities.Create())
            {
                var user = entity.Manager.SingleOrDefault(p => p.id == userId);
                if(user == null)
                {
                    // A fresh 6-character salt is generated only on insert. Existing rows keep
                    // their salt, which is reused when re-hashing in the update branch.
                    var salt = DESEncrypt.GetCheckCode(6);
                    entity.Manager.Add(new Manager() {
                        id = userId,
                        userName = userName,
                        realName = realName,
                        salt = salt,
                        password = DESEncrypt.MD5Encrypt(password,salt),
                        token = token,
                        maxDiscount = maxDiscount
                    });
                }
                else
                {
                    user.id = userId;
                    user.userName = userName;
                    user.realName = realName;
                    // The password argument must be plain text, because it is hashed again here;
                    // passing a stored hash would hash it twice.
                    user.password = DESEncrypt.MD5Encrypt(password, user.salt);
                    user.token = token;
                    user.maxDiscount = maxDiscount;
                }
                entity.SaveChanges();
            }
        }

        public static void UpdateToken(long userId,string token)
        {
            using (var entity = BaseEntities.Create())
            {
                var user = entity.Manager.SingleOrDefault(p => p.id == userId);
                if (user != null)
                {
                    user.token = token;
                }
                entity.SaveChanges();
            }
        }

        public static void RememberPassword(string username,string password)
        {
            // Item1 is the username and Item2 the password. The false argument to StreamWriter
            // overwrites any earlier file rather than appending to it.
            var tuple = new Tuple<string, string>(username, password);
            var content = JsonConvert.SerializeObject(tuple);
            using (var sw = new StreamWriter(cachePath, false, Encoding.UTF8))
            {
                sw.Write(DESEncrypt.Encrypt(content));
            }
        }

        public static Tuple<string, string> GetPassword()
        {
            if (File.Exists(cachePath))
            {
                // Any failure while reading, decrypting or deserializing yields null, the same as
                // a missing file.
                try
                {
                    using (var reader = new StreamReader(cachePath, Encoding.UTF8))
                    {
                        var content = DESEncrypt.Decrypt(reader.ReadToEnd());
                        return JsonConvert.DeserializeObject<Tuple<string, string>>(content);
                    }
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }

        private static string cachePath
        {
            get
            {
                // Each access creates the cache directory if it is absent. The path depends on
                // Environment.CurrentDirectory, so a different working directory points to a
                // different file.
                var path = Environment.CurrentDirectory + "/cache";
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                return path + "/info";
            }
        }
    }
}
