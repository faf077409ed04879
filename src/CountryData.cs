/*
 * Holds one country's settings as a ScriptableObject asset: textures, mesh, equipment odds and
 * speech lines by category. Its two getters fall back to the asset's name when fields are left
 * empty.
 */
using UnityEngine;

public class CountryData : ScriptableObject  {

    public string title;
    public Texture2D uniqueProfile;
    public Texture2D texture;
    public bool micronation;
    public Mesh bodyMesh;

    public bool nonBall = false;
    public ObjectData mustEquip;
    public ObjectData[] highChanceEquips = new ObjectData[0];
    public ObjectData[] highChanceEquipsWhenInDifficult = new ObjectData[0];

    [System.Serializable]
    public class SpecialSpeech {
        public string category;
        public string text;
    }

    public SpecialSpeech[] specialSpeeches = new SpecialSpeech[0];

    public Texture2D getTexture() {
        // An unassigned texture falls back to a Resources load from flag/ plus this asset's name.
        return texture ? texture : Resources.Load<Texture2D>("flag/" + name);
    }

    public string getTitle() {
        if (!string.IsNullOrEmpty(title)) {
            return title;
        }

        // An asset named south_korea with no title yields SOUTH KOREA.
        var str = name.Replace("_", " ");
        return str.ToUpperInvariant();
    }

}
