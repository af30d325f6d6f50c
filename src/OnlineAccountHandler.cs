using UnityEngine;

namespace RPGCreationKit
{
    /// <summary>
    /// The signed-in account; the host that signs in sets its token.
    /// </summary>
    public class OnlineAccountHandler : MonoBehaviour
    {
        public string BearerID;
    }
}
