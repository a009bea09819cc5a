// No notification service on this platform: the notifications are kept in a list.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalNotificationController
{
	public class Notification
	{
		public int id;
		public string text;
		public DateTime fireDate;
	}

	private static LocalNotificationController _instance;

	/// <summary>
	/// Kept in registration order until OnRegNotification sorts it.
	/// </summary>
	public List<Notification> notifications = new List<Notification>();

	public static LocalNotificationController GetInstance()
	{
		if (_instance == null)
			_instance = new LocalNotificationController();
		return _instance;
	}

	public void RegNotification(int id, string text, DateTime fireDate)
	{
		// Registering an id that is already present replaces the earlier entry, so each id appears
		// at most once.
		notifications.RemoveAll(n => n.id == id);
		notifications.Add(new Notification { id = id, text = text, fireDate = fireDate });
	}

	public void RegNotificationLabel(int id, string label, DateTime fireDate, params object[] args)
	{
		// The label's text serves as a format string for args: a text of "{0} is ready" with the
		// argument "Energy" gives "Energy is ready".
		RegNotification(id, string.Format(LM.Text(label, TranslationTable.MCSV), args), fireDate);
	}

	public void ClearNotifications()
	{
		notifications.Clear();
	}

	public void OnRegNotification()
	{
		// Earliest fire date first.
		notifications.Sort((a, b) => a.fireDate.CompareTo(b.fireDate));
		UnityEngine.Debug.Log("LocalNotificationController: " + notifications.Count + " notifications scheduled");
	}
}
