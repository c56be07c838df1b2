// Stand-in for the mobile services bridge DBMobileInterface (store billing, ads, achievements screen, rating prompt, e-mail):
// a plain stand-in. There is no store here: a purchase or restore answers unpaid by raising OnPurchaseFailed or OnRestoreFailed.
// TestAnswersPaid is for tests only: a test's own call sets it to make the next purchase or restore answer paid.
using UnityEngine;

public static class DBMobileInterface
{
    public static event System.Action OnPurchaseSucceed;
    public static event System.Action OnRestoreSucceed;
    public static event System.Action OnPurchaseFailed;
    public static event System.Action OnRestoreFailed;

    // Set only by tests; read (and cleared) by the next Purchase.
    public static bool TestAnswersPaid = false;

    public static int PurchaseRequests = 0;
    public static int RestoreRequests = 0;
    public static bool AdsShowing = false;
    public static int AchievementScreensShown = 0;
    public static int RatingPrompts = 0;
    public static string LastMailSubject;
    public static string LastMailBody;

    /// <summary>A new process: no listeners, nothing recorded, unpaid.</summary>
    public static void HostReset()
    {
        OnPurchaseSucceed = OnRestoreSucceed = OnPurchaseFailed = OnRestoreFailed = null;
        TestAnswersPaid = false;
        PurchaseRequests = RestoreRequests = AchievementScreensShown = RatingPrompts = 0;
        AdsShowing = false;
        LastMailSubject = LastMailBody = null;
    }

    public static void Purchase()
    {
        PurchaseRequests++;
        Answer("purchase", OnPurchaseSucceed, OnPurchaseFailed);
    }

    public static void Restore()
    {
        RestoreRequests++;
        Answer("restore", OnRestoreSucceed, OnRestoreFailed);
    }

    static void Answer(string request, System.Action succeed, System.Action fail)
    {
        bool paid = TestAnswersPaid;
        TestAnswersPaid = false;
        Debug.Log("DBMobileInterface: " + request + " requested; answered " + (paid ? "paid" : "unpaid (no store)"));
        System.Action answer = paid ? succeed : fail;
        if(answer != null)
            answer();
    }

    public static void StartAds()
    {
        AdsShowing = true;
        Debug.Log("DBMobileInterface: ads started");
    }

    public static void StopAds()
    {
        AdsShowing = false;
        Debug.Log("DBMobileInterface: ads stopped");
    }

    public static void ShowAchievements()
    {
        AchievementScreensShown++;
        Debug.Log("DBMobileInterface: achievements screen");
    }

    public static void PromptRating()
    {
        RatingPrompts++;
        Debug.Log("DBMobileInterface: rating prompt");
    }

    public static void EmailAFriend(string subject, string body)
    {
        LastMailSubject = subject;
        LastMailBody = body;
        Debug.Log("DBMobileInterface: e-mail a friend\nSubject: " + subject + "\n" + body);
    }
}
