// Stand-in for UnityEngine.SocialPlatforms.ILocalUser / IUserProfile.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    /// <summary>
    /// Lacks Unity's friends list and LoadFriends.
    /// </summary>
    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        bool underage { get; }
    }
}
