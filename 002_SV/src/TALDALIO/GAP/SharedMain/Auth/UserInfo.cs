/*
 * Plain holders for authentication data: a user's authentication state with its claim types and
 * claims, a role's id and name, and a token with its expiry.
 */
using System.Security.Claims;

namespace TALDALIO.GAP.SharedMain.Auth
{
    public class UserInfo
    {
        /// <summary>
        /// Returns a new instance on each access: not authenticated, with null claim types and no
        /// claims.
        /// </summary>
        public static UserInfo Anonymous => new UserInfo();

        public bool IsAuthenticated { get; set; }
        public string NameClaimType { get; set; }
        public string RoleClaimType { get; set; }
        public IEnumerable<Claim> Claims { get; set; } = Enumerable.Empty<Claim>();
    }

    public class UserRol
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class UserToken
    {
        public string Token { get; set; }
        public DateTime Expiration { get; set; }
    }
}
