/*
 * Exposes HttpClient's four verbs as observables that each yield one response message; every
 * request still passes through the handler given to the second constructor.
 */
using System;
using System.Net.Http;
using System.Reactive.Linq;

namespace EvbeVel.Client.Http.EntityClient
{
    /// <summary>An HttpClient whose calls are observables: each subscription sends the request once.</summary>
    public class ReactiveHttpClient : HttpClient
    {
        public ReactiveHttpClient() { }

        public ReactiveHttpClient(HttpMessageHandler handler) : base(handler) { }

        public IObservable<HttpResponseMessage> Get(Uri uri)
        {
            // FromAsync cancels the token when the subscription is disposed before the response
            // arrives, which aborts the pending request.
            return Observable.FromAsync(token => GetAsync(uri, token));
        }

        public IObservable<HttpResponseMessage> Post(Uri uri, HttpContent content)
        {
            return Observable.FromAsync(token => PostAsync(uri, content, token));
        }

        public IObservable<HttpResponseMessage> Put(Uri uri, HttpContent content)
        {
            return Observable.FromAsync(token => PutAsync(uri, content, token));
        }

        public IObservable<HttpResponseMessage> Delete(Uri uri)
        {
            return Observable.FromAsync(token => DeleteAsync(uri, token));
        }
    }
}
