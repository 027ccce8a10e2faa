// Stand-in for Photon PUN (global namespace), written for this game's calls.
using System.Collections.Generic;

/// <summary>
/// The values a PhotonView's observed component writes (owner) or reads (remote copy) in
/// OnPhotonSerializeView, in order, as a queue. ToArray and Count are for the local network and tests.
/// </summary>
public class PhotonStream
{
    private readonly bool write;
    private readonly Queue<object> data;

    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        data = incomingData == null ? new Queue<object>() : new Queue<object>(incomingData);
    }

    public bool isWriting
    {
        get { return write; }
    }

    public int Count
    {
        get { return data.Count; }
    }

    public void SendNext(object obj)
    {
        if (!write)
        {
            UnityEngine.Debug.LogError("PhotonStream: SendNext called on a reading stream; the value is dropped.");
            return;
        }
        data.Enqueue(obj);
    }

    /// <summary>The next written value; null (and an error log) when nothing is left.</summary>
    public object ReceiveNext()
    {
        if (write)
        {
            UnityEngine.Debug.LogError("PhotonStream: ReceiveNext called on a writing stream.");
            return null;
        }
        if (data.Count == 0)
        {
            UnityEngine.Debug.LogError("PhotonStream: ReceiveNext read past the end of the stream.");
            return null;
        }
        return data.Dequeue();
    }

    public object[] ToArray()
    {
        return data.ToArray();
    }
}
