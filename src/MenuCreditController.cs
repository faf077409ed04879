/*
 * Opens inspector-set links from three buttons, and on one fixed month and day switches the
 * hongkong ball to britishHongKong.
 */
using UnityEngine;

public class MenuCreditController : MonoBehaviour
{
    public CountryBallBase hongkong;
    public CountryData britishHongKong;
    public string websiteURL;
    public string twitterURL;
    public string facebookURL;
    void Start()
    {
        // Uses the device's local clock.
        var date = System.DateTime.Now;
        if(date.Month == 7 && date.Day == 1)
        {
            hongkong.setCountry(britishHongKong);
        }
    }

    public void onWebsiteTap()
    {
        Application.OpenURL(websiteURL);
    }

    public void onTwitterTap()
    {
        Application.OpenURL(twitterURL);
    }

    public void onFacebookTap()
    {
        Application.OpenURL(facebookURL);
    }
}
