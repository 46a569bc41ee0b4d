/*
 * Treats the first row of the User table as the active user and copies the outcome of each read,
 * save or delete into mActiveUser.
 */
using System.Linq;
using System.Threading.Tasks;
using ZenreMex.DataBase;
using ZenreMex.Entities.Base;

namespace ZenreMex.Utils
{
    public class UserManager
    {
        private User mActiveUser;

        public async Task<User> GetActiveUser()
        {
            var users = await LiteDbEngine.ReadTable<User>();

            // With several rows the first one read wins; an empty table logs and returns null.
            var user = users.FirstOrDefault();
            if (!users.Any())
            {
                Log.D(this, "empty User table");
                mActiveUser = null;
            }
            else
            {
                mActiveUser = user;
            }

            return mActiveUser;

        }

        public async Task SaveNewUser(string email)
        {
            var user = new User { Email = email };
            // Adds a row without removing existing ones, so an older user read back first could
            // still be returned later by GetActiveUser.
            await App.DbInstance.SaveNewInTable(user);
            mActiveUser = user;
        }

        public async Task DeleteUser()
        {
            var users = await LiteDbEngine.ReadTable<User>();
            // Every stored user is removed, not only the active one.
            await App.DbInstance.RemoveMany(users);
            mActiveUser = null;
        }
    }
}
