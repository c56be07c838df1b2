// Stand-in for the Etcetera Android plugin's EtceteraAndroid: a plain stand-in that prints and records each alert.
using System.Collections.Generic;
using UnityEngine;

public static class EtceteraAndroid
{
    public class Alert
    {
        public string title;
        public string message;
        public string button;
    }

    public static readonly List<Alert> Alerts = new List<Alert>();

    public static Alert LastAlert
    {
        get { return Alerts.Count > 0 ? Alerts[Alerts.Count - 1] : null; }
    }

    public static void showAlert(string title, string message, string positiveButton)
    {
        Alerts.Add(new Alert { title = title, message = message, button = positiveButton });
        Debug.Log("Alert: " + title + ": " + message + " [" + positiveButton + "]");
    }
}
