/*
 * Lazily created single instance holding a queue of HttpWebRequest objects. Enqueue, Dequeue,
 * Flush and ClearQueue have empty bodies and Peek always returns null, so the queue stays empty
 * after construction.
 */
using System.Net;
using System.Collections.Generic;
using UnityEngine;

public class RequestQueue {
    private readonly Queue<HttpWebRequest> _HttpWebRequest;
    private static RequestQueue _Singleton;

    private RequestQueue() {
        _HttpWebRequest = new Queue<HttpWebRequest>();
    }

    public static RequestQueue Instance() {
        if (_Singleton == null) {
            _Singleton = new RequestQueue();
        }

        return _Singleton;
    }

    public void Enqueue(HttpWebRequest _Request) {
    }

    public void Dequeue() {
    }
    public void Flush() {
    }

    public HttpWebRequest Peek() {
        return null;
    }
    public void ClearQueue() {
    }
}
