/*
 * UserManage caches an online login locally so that Login can check a name and password against
 * the cache. The tests cover the stored password form, a wrong password, a password change and a
 * repeated cache for the same user id. They also cover an unknown name and an empty password.
 */
using DAL;
using DAL.DataContext;
using System.Linq;
using Xunit;

namespace Enterprise.Tests
{
    public class StaffTests : Db
    {
        [Fact]
        public void Online_login_is_cached_for_offline_login_and_password_change()
        {
            UserManage.InsertOrUpdate(7, "cashier", "收银员", "secret", 0.8M, "token");
            var user = UserManage.Login("cashier", "secret");
            Assert.Equal("收银员", user.realName);
            Assert.Equal(0.8M, user.maxDiscount);
            // The cached password is not kept as the plain text given.
            Assert.NotEqual("secret", user.password);
            Assert.Null(UserManage.Login("cashier", "wrong"));

            UserManage.ChangePassword(7, "newpass");
            Assert.Null(UserManage.Login("cashier", "secret"));
            Assert.NotNull(UserManage.Login("cashier", "newpass"));
        }

        [Fact]
        public void A_later_online_login_updates_the_cached_user_and_unknown_or_empty_logins_fail()
        {
            UserManage.InsertOrUpdate(7, "cashier", "收银员", "secret", 0.8M, "token");
            // Caching the same id 7 again overwrites the row, so Manager.Single() finds one user
            // with the newer name and password.
            UserManage.InsertOrUpdate(7, "cashier", "王收银", "other", 0.9M, "token2");
            using (var db = BaseEntities.Create())
                Assert.Equal("王收银", db.Manager.Single().realName);
            Assert.NotNull(UserManage.Login("cashier", "other"));
            Assert.Null(UserManage.Login("cashier", "secret"));
            Assert.Null(UserManage.Login("nobody", "other"));
            // An empty password fails even for a known user.
            Assert.Null(UserManage.Login("cashier", ""));
        }
    }
}
