/*
 * Shows one country on a grid button: a country with a uniqueProfile texture shows that image and
 * hides ball and line; any other shows its flag texture with ball and line.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuAvatarControllerProfile : MonoBehaviour
{
    public GameObject lockIcon;
    public GameObject ball;
    public GameObject line;

    public RawImage flag;
    public RawImage uniqueProfile;

    public void setCountry(CountryData country)
    {
        if (country.uniqueProfile)
        {
            uniqueProfile.gameObject.SetActive(true);
            uniqueProfile.texture = country.uniqueProfile;

            ball.SetActive(false);
            line.SetActive(false);
        }
        else
        {
            uniqueProfile.gameObject.SetActive(false);

            flag.texture = country.getTexture();

            ball.SetActive(true);
            line.SetActive(true);
        }
    }
}
