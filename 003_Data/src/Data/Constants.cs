/*
 * Holds the shared settings keys, the current language code and lookup methods that turn a mission
 * or car number into resource paths and display text. StoredData uses the key constants as names
 * in the application settings store, and its SetLanguage writes the Language property that
 * GetFbUri reads. Car lookups take a number from 1 to 6, except GetCarNameByNumber, which takes 0
 * to 5; any other number returns null.
 */
using System.IO.IsolatedStorage;

namespace Data
{
  public static class Constants
  {
    /// <summary>
    /// Backing field for Language. It changes only through the setter, which StoredData.SetLanguage
    /// calls after saving the choice.
    /// </summary>
    private static string language = "";

    /// <summary>
    /// Language codes that StoredData.GetLanguage picks from and that GetFbUri puts into a file
    /// name.
    /// </summary>
    public const string CULTURE_US = "en";
    public const string CULTURE_CZ = "cs";
    public const string CULTURE_DE = "de";
    /// <summary>
    /// Keys into the application settings store. MISSION_BEST_SCORE gets the mission number
    /// appended, so mission 4 is kept under missionBest4. MISSION_REACHED_SCORE is a single key
    /// shared by all missions.
    /// </summary>
    public const string SELECTED_MISSION = "selectedMission";
    public const string SELECTED_CAR = "selectedCar";
    public const string REACHED_POINTS = "reachedPoints";
    public const string MISSION_BEST_SCORE = "missionBest";
    public const string MISSION_REACHED_SCORE = "missionReached";
    public const string SETT_VOLUME = "volume";
    public const string SETT_ORIENTATION = "orientation";
    public const string SETT_UNLOCK = "unlock";
    public const string SETT_LANGUAGE = "language";
    public const string SETT_SENSITIVITY = "sensitivity";

    public static string Language
    {
      get
      {
        return language;
      }
      set
      {
        language = value;
      }
    }

    /// <summary>
    /// Pads one-digit numbers with a leading zero so the file name always has two digits: 7 gives
    /// img_mission_07-hd.jpg and 12 gives img_mission_12-hd.jpg.
    /// </summary>
    public static string GetImageMapPreviewUri(int missionNumber)
    {
      if (missionNumber < 10)
        return "Resources/Images/MapPreviews/img_mission_0" + missionNumber + "-hd.jpg";
      else
        return "Resources/Images/MapPreviews/img_mission_" + missionNumber + "-hd.jpg";
    }

    public static string GetImageMapTypeUri(int missionNumber)
    {
      // Missions 3, 5, 7 and 9 get the checkpoint icon. Every other number, including out-of-range
      // ones, falls back to the finish icon.
      if (missionNumber == 3 || missionNumber == 5 || missionNumber == 7 || missionNumber == 9)
        return "Resources/Images/MapPreviews/mission_type_checkpoint-hd.png";
      else
        return "Resources/Images/MapPreviews/mission_type_finish-hd.png";
    }

    public static string GetCarNameByNumber(int carNo)
    {
      // Adds one before switching, so this lookup is zero-based: 0 gives fabia and 5 gives yeti,
      // while 6 or -1 give null.
      switch (carNo + 1)
      {
        case 1:
          {
            return "fabia";
          }
        case 2:
          {
            return "fabia_montecarlo";
          }
        case 3:
          {
            return "fabia_s2000";
          }
        case 4:
          {
            return "octavia";
          }
        case 5:
          {
            return "superb_combi";
          }
        case 6:
          {
            return "yeti";
          }
        default:
          {
            return null;
          }
      }
    }

    public static string GetImageCarPreviewUri(int carNo)
    {
      // One-based: 1 to 6 map to the six preview images, and anything else gives null.
      switch (carNo)
      {
        case 1:
          {
            return "Resources/Images/CarPreviews/car_fabia.png";
          }
        case 2:
          {
            return "Resources/Images/CarPreviews/car_fabia_montecarlo.png";
          }
        case 3:
          {
            return "Resources/Images/CarPreviews/car_fabia_s2000.png";
          }
        case 4:
          {
            return "Resources/Images/CarPreviews/car_octavia.png";
          }
        case 5:
          {
            return "Resources/Images/CarPreviews/car_superb_combi.png";
          }
        case 6:
          {
            return "Resources/Images/CarPreviews/car_yeti.png";
          }
        default:
          {
            return null;
          }
      }
    }

    public static string GetCarDescription(int carNo)
    {
      // Returns the same preview image paths as GetImageCarPreviewUri for the same one-based
      // numbers.
      switch (carNo)
      {
        case 1:
          {
            return "Resources/Images/CarPreviews/car_fabia.png";
          }
        case 2:
          {
            return "Resources/Images/CarPreviews/car_fabia_montecarlo.png";
          }
        case 3:
          {
            return "Resources/Images/CarPreviews/car_fabia_s2000.png";
          }
        case 4:
          {
            return "Resources/Images/CarPreviews/car_octavia.png";
          }
        case 5:
          {
            return "Resources/Images/CarPreviews/car_superb_combi.png";
          }
        case 6:
          {
            return "Resources/Images/CarPreviews/car_yeti.png";
          }
        default:
          {
            return null;
          }
      }
    }

    /// <summary>
    /// The motor, speed and acceleration texts are ready-made display strings that use a comma as
    /// the decimal separator. They are returned as they stand for cars 1 to 6.
    /// </summary>
    public static string GetMotorValue(int carNo)
    {
      switch (carNo)
      {
        case 1:
          {
            return "1,4  TSI 132 kW";
          }
        case 2:
          {
            return "1,2  TSI 77 kW";
          }
        case 3:
          {
            return "2,0  195 kW";
          }
        case 4:
          {
            return "2,0 TSI  147 kW";
          }
        case 5:
          {
            return "3,6 FSI  191 kW";
          }
        case 6:
          {
            return "1,8 TSI  118 kW";
          }
        default:
          {
            return null;
          }
      }
    }

    public static string GetSpeedValue(int carNo)
    {
      switch (carNo)
      {
        case 1:
          {
            return "226 km/h";
          }
        case 2:
          {
            return "191 km/h";
          }
        case 3:
          {
            // Car 3 gives an empty value here and in GetAccValue rather than null, so callers can
            // still tell it apart from an unknown number.
            return "";
          }
        case 4:
          {
            return "226 km/h";
          }
        case 5:
          {
            return "247 km/h";
          }
        case 6:
          {
            return "200 km/h";
          }
        default:
          {
            return null;
          }
      }
    }

    public static string GetAccValue(int carNo)
    {
      switch (carNo)
      {
        case 1:
          {
            return "7,3s";
          }
        case 2:
          {
            return "10,1s";
          }
        case 3:
          {
            return "";
          }
        case 4:
          {
            return "7,3s";
          }
        case 5:
          {
            return "6,6s";
          }
        case 6:
          {
            return "7,3s";
          }
        default:
          {
            return null;
          }
      }
    }

    public static string GetFbUri()
    {
      // Builds the path from Language, so it depends on StoredData.SetLanguage having assigned it
      // first. With cs, the result is Resources/Images/haf_facebook_cs-hd.png.
      return "Resources/Images/haf_facebook_" + Language + "-hd.png";
    }

  }
}
