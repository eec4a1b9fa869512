/*
 * Process-wide FIFO of request-data Hashtables, reached through one lazily created instance.
 * Callers read the head with Peek, which gives null when empty, and drop it with Dequeue, which
 * returns nothing. Flush also clears each Hashtable's contents, so other holders of those tables
 * see them emptied, while ClearQueue only drops the references.
 */
using System.Collections;
using System.Collections.Generic;

public class HttpWebRequestDataQueue {
    private readonly Queue<Hashtable> _HttpWebRequestData;
    private static HttpWebRequestDataQueue _Singleton;

    private HttpWebRequestDataQueue() {
        _HttpWebRequestData = new Queue<Hashtable>();
    }

    public static HttpWebRequestDataQueue Instance() {
        if (_Singleton == null) {
            _Singleton = new HttpWebRequestDataQueue();
        }

        return _Singleton;
    }

    public void Enqueue(Hashtable _RequestData) {
        _HttpWebRequestData.Enqueue(_RequestData);
    }

    public void Dequeue() {
        if (_HttpWebRequestData.Count > 0) {
            _HttpWebRequestData.Dequeue();
        }
    }
    public void Flush() {
        while (_HttpWebRequestData.Count > 0) {
            Hashtable data = _HttpWebRequestData.Dequeue();
            try {
                data.Clear();
            }
            catch (System.Exception) {
                // A table whose Clear throws goes back to the tail, so it is retried after the
                // rest.
                _HttpWebRequestData.Enqueue(data);
            }
        }
    }

    public Hashtable Peek() {
        if (_HttpWebRequestData.Count > 0) {
            Hashtable _RequestData = _HttpWebRequestData.Peek();
            return _RequestData;
        }
        return null;
    }
    public void ClearQueue() {
        _HttpWebRequestData.Clear();
    }
}
