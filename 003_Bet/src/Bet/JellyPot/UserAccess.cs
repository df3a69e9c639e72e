/*
 * Serializable access states with fixed codes 100, 200 and 500; Blocked equals Denied.
 */
namespace  Bet.JellyPot
{ 
    using System;

    [Serializable]
    public enum UserAccess { Request=100, Allowed=200, Denied=500, Blocked=Denied }
}
