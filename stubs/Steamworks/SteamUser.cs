// Stand-in for the Steam client: the purchase authorization callback.
using System;

namespace Steamworks
{
    public static class SteamUser
    {
        /// <summary>Raised with (app, order id, authorized) once an order opened by SteamInventory.StartPurchaseAsync is answered.</summary>
        public static event Action<AppId, ulong, bool> OnMicroTxnAuthorizationResponse;

        internal static void RaiseMicroTxnAuthorizationResponse(AppId app, ulong orderId, bool authorized)
            => OnMicroTxnAuthorizationResponse?.Invoke(app, orderId, authorized);

        internal static void ClearSubscribers() => OnMicroTxnAuthorizationResponse = null;
    }
}
