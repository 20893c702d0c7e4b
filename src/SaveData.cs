/*
 * Holds the saved high score, volume levels, rumble flag and background choice with its tint;
 * BGControl is left out of XML serialization.
 */
using Microsoft.Xna.Framework;

namespace Game
{
    public class SaveData
    {

        public int HighScore;
        [System.Xml.Serialization.XmlIgnore]
        public BackGroundControl BGControl;
        public int musicVolume, soundVolume;
        public bool rumbleOn;
       
        public int R,G,B;
        public int loadedBack;
        public bool RGBOn;
        public Color compliment;
    }
}
