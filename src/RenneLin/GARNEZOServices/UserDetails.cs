using System;

namespace RenneLin.GARNEZOServices
{
    [Serializable]
    public class UserDetails
    {
        public UserDetails(int referById, string userId, string firstName, string lastName, string userId2, string phoneNo, DateTime registrationDate, string email, int userAccountId, string refBy, string role, bool isAccountActivationProcessDone)
        {
            ReferById = referById;
            UserId = userId;
            UserAccountId = userAccountId;
            Role = role;
        }

        // The account id that the members this user referred name as their referrer.
        public int ReferById { get; }

        public string UserId { get; }

        public int UserAccountId { get; }

        public string Role { get; }
    }
}
