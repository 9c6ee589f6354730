using System;
using UnityEngine;
using Firebase;
using Firebase.Messaging;

public class FirebaseInit : MonoBehaviour
{
    private bool isFBReady = false;
    private bool isFBInit = false;
    private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
    // Use this for initialization
    void Start()
    {
        // CheckDependencies reports whether the native requirements Firebase needs are usable.
        // Messaging handlers are attached only once it returns Available.
        dependencyStatus = FirebaseApp.CheckDependencies();
        if (dependencyStatus != DependencyStatus.Available)
        {
            // The continuation may run off Unity's main thread, so it only sets isFBReady and
            // leaves the registration to Update.
            FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
            {
                dependencyStatus = FirebaseApp.CheckDependencies();
                if (dependencyStatus == DependencyStatus.Available)
                {
                    isFBReady = true;
                }
                else
                {
                    Debug.LogError(
                        "Could not resolve all Firebase dependencies: " + dependencyStatus);
                }
            });
        }
        else
        {
            InitializeFirebase();
        }
    }

    // Update is called once per frame
    void Update ()
    {
        // isFBInit stops the handlers from being attached again on every later frame.
        if(!isFBInit && isFBReady)
        {
            InitializeFirebase();
        }
    }

    protected virtual void InitializeFirebase()
    {
        // Register for token events.
        Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;

        // Set a message received handler to handle data messages sent from the
        // App Console or the downstream server.
        Firebase.Messaging.FirebaseMessaging.MessageReceived += OnMessageReceived;
        isFBInit = true;
    }

    public void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token)
    {
        UnityEngine.Debug.Log("Received Registration Token: " + token.Token);
    }

    // Handle messages sent from FCM
    public void OnMessageReceived(object sender, Firebase.Messaging.MessageReceivedEventArgs e)
    {
        AnalysticHelper.FireNotifications(e.Message.MessageId);
    }

}
