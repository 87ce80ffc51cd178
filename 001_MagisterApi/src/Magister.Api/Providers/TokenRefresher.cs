/*
 * Exchanges an IAM refresh token for new tokens at the token endpoint named in a school's
 * discovery document, and records each attempt in appSettings.TokenState. Refresh goes through
 * TaskHelpers.ReuseRunningTask with refreshTokensPadlock and the refreshTokensTask field, which
 * RefreshTokensTask also reads under the same lock. A refresh first checks the stored state for
 * the same token, then waits on an externally supplied task and a growing back-off before posting
 * the request and parsing the JSON reply into a string dictionary. PersistTokenState and
 * LogOnInvalidTokenState later update flags on the stored state.
 */
using Magister.Api.Auth;
using Magister.Api.Exceptions;
using Magister.Api.Helper;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Service.Base;
using DravaRel.Utils.Logging;
using DravaRel.Models.Config;
using static DravaRel.Utils.Auth.TokenContent;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DravaRel.Utils.Auth;
using DravaRel.Utils.Http.ServiceExceptions;

namespace Magister.Api.Providers
{
	public class TokenRefresher : ITokenRefresher
	{
		private readonly Random random = new Random();
		private readonly IRequestProvider requestProvider;
		private readonly IWellKnownProvider wellKnownProvider;
		private readonly ILogger logger;
		private readonly IAppSettings appSettings;
		private readonly IIdentityAccessManagementConfig iamConfig;
		/// <summary>
		/// Starts completed, so refreshes do not wait until DelayRefreshUntil supplies another
		/// task.
		/// </summary>
		private Task delayRefreshUntil = Task.CompletedTask;
		private Task<IDictionary<string, string>> refreshTokensTask = Task.FromResult<IDictionary<string, string>>(null);
		private readonly object refreshTokensPadlock = new object();
		private int backOffPolicyCount;

		public TokenRefresher(IRequestProvider requestProvider, IWellKnownProvider wellKnownProvider, ILogger logger, IAppSettings appSettings, IIdentityAccessManagementConfig iamConfig)
		{
			this.requestProvider = requestProvider ?? throw new ArgumentNullException(nameof(requestProvider));
			this.wellKnownProvider = wellKnownProvider ?? throw new ArgumentNullException(nameof(wellKnownProvider));
			this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
			this.appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
			this.iamConfig = iamConfig ?? throw new ArgumentNullException(nameof(iamConfig));
		}

		/// <summary>
		/// Zero after a success; otherwise one second per count plus up to 999 ms of random jitter,
		/// capped at 33000. Example: count 4 gives 4000 to 4999 ms; count 64 gives 33000.
		/// </summary>
		internal int BackOffDelayInMilliseconds => backOffPolicyCount == 0 ? 0 : Math.Min(33000, backOffPolicyCount * 1000 + random.Next(1000));

		public Task RefreshTokensTask
		{
			get
			{
				lock (refreshTokensPadlock)
				{
					return refreshTokensTask;
				}
			}
		}

		public void DelayRefreshUntil(Task task)
		{
			// The task is awaited by each refresh started after this call, before its request is
			// sent.
			delayRefreshUntil = task;
		}

		public Task<IDictionary<string, string>> Refresh(string schoolHost, string tokenToExchange, string iamAccessToken)
		{
			return TaskHelpers.ReuseRunningTask(refreshTokensPadlock, ref refreshTokensTask, () => RefreshInternal(schoolHost, tokenToExchange, iamAccessToken));

			async Task<IDictionary<string, string>> RefreshInternal(string schoolHostRun, string tokenToExchangeRun, string iamAccessTokenRun)
			{
				var tokenState = appSettings.TokenState;
				// A repeated exchange of the same token throws if that token was rejected, or
				// returns the stored response without sending a request.
				if (tokenState.RefreshToken == tokenToExchangeRun)
				{
					if (tokenState.IsInvalidToken)
					{
						throw new OngeldigeSessieException();
					}
					if (tokenState.Response != null)
					{
						logger.TrackEvent("TokenStateResponseReturned", null);
						return tokenState.Response;
					}
				}

				var newTokenState = new TokenState(tokenToExchangeRun);

				try
				{
					// The discovery document is fetched before the back-off waits, so its failures
					// also fall into the catch blocks below.
					var discoveryDocument = await wellKnownProvider.GetDiscoveryDocument(IAMSettings.GetAuthorityUrl(schoolHostRun));

					// wait for refresh until spam backoff task completes
					await delayRefreshUntil;
					await Task.Delay(BackOffDelayInMilliseconds);

					// Stored before the request so the saved state names this token without a
					// Response while the request is outstanding.
					appSettings.TokenState = newTokenState;

					var response = await RefreshAccessToken(discoveryDocument, tokenToExchangeRun, iamAccessTokenRun);

					newTokenState.Response = response;

					appSettings.TokenState = newTokenState;
					// A success clears the error counter so the next failure starts again at one.
					backOffPolicyCount = 0; // reset backoff policy

					return response;
				}
				catch (ServiceException e) when (e.Content.Contains("error") && (e.Content.Contains("invalid_grant") || e.Content.Contains("invalid_request")))
				{
					newTokenState.IsInvalidToken = true;

					appSettings.TokenState = newTokenState;

					throw new OngeldigeSessieInvalidRefreshTokenException(e, e.Content);
				}
				catch (ServiceNotConnectedException exception)
				{
					// reset token state on network error
					appSettings.TokenState = tokenState;
					logger.TrackError(exception, new Dictionary<string, string>
					{
						["refresh_token_hash"] = newTokenState.RefreshTokenHash,
					});
					throw;
				}
				catch (Exception exception)
				{
					newTokenState.ExceptionMessage = exception.Message;

					appSettings.TokenState = newTokenState;

					logger.TrackError(exception, new Dictionary<string, string>
					{
						["refresh_token_hash"] = newTokenState.RefreshTokenHash,
					});

					// error counter
					backOffPolicyCount = backOffPolicyCount == 0 ? 1 : backOffPolicyCount * 2;
					throw;
				}
			}
		}

		public void PersistTokenState()
		{
			var tokenState = appSettings.TokenState;
			tokenState.IsPersisted = true;
			// Written back so appSettings holds the changed flag.
			appSettings.TokenState = tokenState;
		}

		public void LogOnInvalidTokenState()
		{
			LogOnInvalidTokenState(appSettings.TokenState);
		}

		private void LogOnInvalidTokenState(TokenState tokenState)
		{
			// Checked in this order, so only the first matching condition names the event; none
			// matching yields an empty string and nothing is logged.
			var mes = tokenState.SendButNotReceived ? "token refresh: no response" : tokenState.SendRecivedNotPersisted ? "token refresh: not persisted" : tokenState.HasExceptionMessage ? "token refresh: exception" : string.Empty;
			if (!tokenState.IsLogged && !string.IsNullOrEmpty(mes))
			{
				Log(tokenState, mes);
			}
		}

		private void Log(TokenState tokenState, string type)
		{
			var dictionary = new System.Collections.Generic.Dictionary<string, string>
			{
				["refresh_token_hash"] = tokenState.RefreshTokenHash,
			};
			if (tokenState.HasExceptionMessage)
			{
				dictionary.Add("message", tokenState.ExceptionMessage);
			}

			logger.TrackEvent(type, dictionary);

			// Marked and stored so the same state is not logged again.
			tokenState.IsLogged = true;
			appSettings.TokenState = tokenState;
		}

		public IObservable<IDictionary<string, string>> RefreshAccessToken(DiscoveryDocument doc, string iamRefreshToken, string iamAccessToken)
		{
			var clientId = iamConfig.ClientId;
			var claims = JwtDecoder.DecodeJwtPayload(iamAccessToken);
			// A string client_id claim in the access token overrides the configured ClientId; an
			// undecodable token keeps the configured one.
			if (claims != null && claims.TryGetValue("client_id", out var clientIdClaim) && clientIdClaim is string s)
			{
				clientId = s;
			}

			var endpoint = new Uri(doc.TokenEndpoint);
			var tokenContent = new RefreshTokenContent(clientId, iamRefreshToken, iamConfig.Scopes);

			return requestProvider.PostAsync<HttpResponseMessage>(endpoint, tokenContent, null)
				.SelectMany(HandleRequestAccessTokenResponse);
		}

		private static async Task<IDictionary<string, string>> HandleRequestAccessTokenResponse(HttpResponseMessage httpResponseMessage)
		{
			var c = httpResponseMessage.Content;
			// ConfigureAwait(false) lets the parse continue without returning to the caller's
			// context.
			return JsonConvert.DeserializeObject<IDictionary<string, string>>(await c.ReadAsStringAsync().ConfigureAwait(false));
		}
	}
}
