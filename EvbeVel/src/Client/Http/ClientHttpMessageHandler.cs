using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvbeVel.Exceptions;

namespace EvbeVel.Client.Http
{
    /// <summary>
    /// Sends the requests of one client. Once <see cref="SetAuthCookie"/> has run, every request carries the
    /// user's credentials in the cookie <see cref="AuthCookieName"/>: Base64 of UTF-8 "UserName:Password".
    /// Answers 403, 404 and 500 end the request with <see cref="ForbiddenException"/>,
    /// <see cref="ObjectNotFoundException"/> and <see cref="InternalServerErrorException"/>.
    /// </summary>
    public class ClientHttpMessageHandler : HttpClientHandler
    {
        public const string AuthCookieName = "EPAuth";
        private readonly EpClientSettings _settings;

        public ClientHttpMessageHandler(EpClientSettings settings)
        {
            if (settings == null) throw new ArgumentNullException("settings");
            _settings = settings;
            CookieContainer = new CookieContainer();
        }

        public void SetAuthCookie()
        {
            var credentials = Encoding.UTF8.GetBytes(_settings.UserName + ":" + _settings.Password);
            CookieContainer.Add(_settings.EasyProjectsRoot, new Cookie(AuthCookieName, Convert.ToBase64String(credentials)));
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            var message = String.Format("{0} {1}: {2} ({3})", request.Method, request.RequestUri, (int)response.StatusCode, response.ReasonPhrase);
            switch (response.StatusCode)
            {
                case HttpStatusCode.Forbidden:
                    throw new ForbiddenException(message);
                case HttpStatusCode.NotFound:
                    throw new ObjectNotFoundException(message);
                case HttpStatusCode.InternalServerError:
                    throw new InternalServerErrorException(message);
            }
            return response;
        }
    }
}
