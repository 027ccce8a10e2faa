// Stand-in for Photon PUN (namespace Photon), written for this game's calls.
namespace Photon
{
    /// <summary>A MonoBehaviour with a cached PhotonView.</summary>
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView cachedView;

        public PhotonView photonView
        {
            get
            {
                if (cachedView == null)
                {
                    cachedView = PhotonView.Get(this);
                }
                return cachedView;
            }
        }
    }

    /// <summary>
    /// The network callbacks as overridable methods. PhotonNetwork raises them by name on every live
    /// MonoBehaviour that has them, when the local network does what they report.
    /// </summary>
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnLeftRoom()
        {
        }

        public virtual void OnCreatedRoom()
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnReceivedRoomListUpdate()
        {
        }

        public virtual void OnDisconnectedFromPhoton()
        {
        }

        /// <summary>Never raised: the local network can't lose its connection.</summary>
        public virtual void OnConnectionFail(DisconnectCause cause)
        {
        }

        /// <summary>Never raised: no other player is ever in the local network's rooms.</summary>
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
        }

        /// <summary>playerAndUpdatedProps is { PhotonPlayer, Hashtable of the changed properties }.</summary>
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
        }
    }
}
