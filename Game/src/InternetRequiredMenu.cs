/*
 * Blocks play while the connection is missing in online-only mode. Awake subscribes to
 * InternetChecker's three callbacks. Trying and failure reopen the menu, which shows the matching
 * panel according to waitingForPing. An established connection closes the menu.
 */
using UnityEngine;


public class InternetRequiredMenu : MenuScript {

    /// <summary>
    /// Set in Awake, so it holds the most recently awakened instance.
    /// </summary>
    public static InternetRequiredMenu Ref;

    public bool onlineOnly;

    Transform uiTryingConnection;
    Transform uiConnectionFailed;

    void Awake() {
        Ref = this;

        uiTryingConnection = transform.FindRecursive("uiTryingConnection");
        uiConnectionFailed = transform.FindRecursive("uiConnectionFailed");

        InternetChecker.OnTryConnectingCallback += OnTryConnectingCallback;
        InternetChecker.OnConnectionEstablishedCallback += OnConnectionEstablishedCallback;
        InternetChecker.OnConnectionFailedCallback += OnConnectionFailedCallback;
    }

    protected override void Start() {
        base.Start();
    }
		
	public override void OpenMenu() {
		// Opens only when onlineOnly is set and there is no internet.
		if (InternetChecker.m.hasInternet || !onlineOnly)
				return;
     
        base.OpenMenu();

        if (InternetChecker.m.waitingForPing)
            OpenUiTryingConnection();
        else
            OpenUiConnectionFailed();
    }
		
	void OnTryConnectingCallback() {
        OpenMenu();
    }
		
	void OnConnectionFailedCallback() {
        OpenMenu();
    }
		
	void OnConnectionEstablishedCallback() {
        if (isOpen) CloseButton();
    }

    /// <summary>
    /// The two status panels never show together; opening one closes the other.
    /// </summary>
    void OpenUiTryingConnection() {
        uiTryingConnection.SetActive(true);
        CloseUiConnectionFailed();
    }

    void CloseUiTryingConnection() {
        uiTryingConnection.SetActive(false);
    }

    void OpenUiConnectionFailed() {
        uiConnectionFailed.SetActive(true);
        CloseUiTryingConnection();
    }

    void CloseUiConnectionFailed() {
        uiConnectionFailed.SetActive(false);
    }
}
