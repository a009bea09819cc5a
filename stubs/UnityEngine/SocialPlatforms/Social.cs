// Stand-in for UnityEngine.Social: there is no game-centre service here, so the local user never signs in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ILocalUser localUser { get; } = new LocalUser();

        private class LocalUser : ILocalUser
        {
            public string userName { get { return ""; } }
            public string id { get { return ""; } }
            public bool authenticated { get { return false; } }
            public bool underage { get { return false; } }

            public void Authenticate(Action<bool> callback) { callback(false); }
        }
    }
}
