// Stand-in for the Tenjin attribution SDK: no attribution server here. Events and transactions
// go to the log; the deferred deep link answers with no attribution data.
using System.Collections.Generic;
using UnityEngine;

public static class Tenjin
{
    private static readonly Dictionary<string, BaseTenjin> instances = new Dictionary<string, BaseTenjin>();

    internal static void Reset() => instances.Clear();

    public static BaseTenjin getInstance(string apiKey)
    {
        if (!instances.TryGetValue(apiKey ?? "", out var instance)) instances[apiKey ?? ""] = instance = new BaseTenjin();
        return instance;
    }
}

public class BaseTenjin
{
    public void Connect() => Debug.Log("Tenjin: connect");

    public void GetDeeplink(System.Action<Dictionary<string, string>> callback) => callback(new Dictionary<string, string>());

    public void SendEvent(string eventName) => Debug.Log("Tenjin: event " + eventName);

    public void SendEvent(string eventName, string eventValue) => Debug.Log("Tenjin: event " + eventName + " " + eventValue);

    public void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature) =>
        Debug.Log($"Tenjin: transaction {productId} {quantity} x {unitPrice} {currencyCode} receipt {receipt} signature {signature}");
}
