/*
 * Reads and writes the game's persisted selections, scores and options in
 * IsolatedStorageSettings.ApplicationSettings, using the key names from Constants. Every setter
 * follows one pattern: it adds the key when it is absent and otherwise overwrites it through the
 * indexer. Every getter converts the stored object to text with ToString, parses it into the
 * expected type, and returns a fixed default when the key is absent. Language is the only value
 * also mirrored into Constants.Language, and SetLanguage updates it on each call.
 */
using System;
using System.IO.IsolatedStorage;
using System.Threading;
using Data;


namespace LantaTix.Data
{
  public static class StoredData
  {

    public static void SetSelectedMission(int number)
    {
      var settings = IsolatedStorageSettings.ApplicationSettings;

      // Add is used only for a new key, because adding a key that already exists throws
      // ArgumentException. That is why a Contains check guards it.
      if (!settings.Contains("selectedMission"))
      {
        settings.Add(Constants.SELECTED_MISSION, number);
      }
      else
      {
        settings[Constants.SELECTED_MISSION] = number;
      }
    }

    public static void SetSelectedCar(int number)
    {
      var settings = IsolatedStorageSettings.ApplicationSettings;

      if (!settings.Contains("selectedCar"))
      {
        settings.Add(Constants.SELECTED_CAR, number);
      }
      else
      {
        settings[Constants.SELECTED_CAR] = number;
      }
    }

    public static byte GetSelectedMission()
    {
      var settings = IsolatedStorageSettings.ApplicationSettings;

      if (settings.Contains(Constants.SELECTED_MISSION))
      {
        // The value is stored as an int but read back through Byte.Parse. A saved value outside 0
        // to 255, such as 300, makes this throw OverflowException.
        var val = settings[Constants.SELECTED_MISSION].ToString();
        return Byte.Parse(val);
      }
      else
      {
        // A missing selection is written as 0 before returning. GetSelectedCar differs here: it
        // returns 0 without storing anything.
        SetSelectedMission(0);
        return 0;
      }
    }

    public static byte GetSelectedCar()
    {
      var settings = IsolatedStorageSettings.ApplicationSettings;

      if (settings.Contains(Constants.SELECTED_CAR))
      {
        return Byte.Parse(settings[Constants.SELECTED_CAR].ToString());
      }
      else
      {
        return 0;
      }
    }

    public static void SetMissionBestScore(int score, int mission)
    {
      var settings = IsolatedStorageSettings.ApplicationSettings;

      // The key is built per mission, so mission 2 reads and writes missionBest2.
      if (!settings.Contains("missionBest" + mission))
      {
        settings.Add(Constants.MISSION_BEST_SCORE + mission, score);
      }
      else
      {
        settings[Constants.MISSION_BEST_SCORE + mission] = score;
      }
    }

    /// <summary>
    /// Uses one key for all missions, so each call replaces the previous reached score.
    /// </summary>
    public static void SetMissionReachedScore(int score)
    {
      var settings = IsolatedStorageSettings.ApplicationSettings;

      if (!settings.Contains(Constants.MISSION_REACHED_SCORE))
      {
        settings.Add(Constants.MISSION_REACHED_SCORE, score);
      }
      else
      {
        settings[Constants.MISSION_REACHED_SCORE] = score;
      }
    }

    public static int GetMissionBestScore(int mission)
    {
      var settings = IsolatedStorageSettings.ApplicationSettings;

      if (settings.Contains(Constants.MISSION_BEST_SCORE + mission))
      {
        var val = settings[Constants.MISSION_BEST_SCORE + mission].ToString();
        // int.Parse on the ToString text gives back any int that SetMissionBestScore stored.
        return int.Parse(val);
      }
      else
      {
        return 0;
      }
    }

    public static int GetMissionReachedScore()
    {
      var settings = IsolatedStorageSettings.ApplicationSettings;

      if (settings.Contains(Constants.MISSION_REACHED_SCORE))
      {
        var val = settings[Constants.MISSION_REACHED_SCORE].ToString();
        return int.Parse(val);
      }
      else
      {
        return 0;
      }
    }

    public static void SetVolumeState(bool state)
    {
      var settings = IsolatedStorageSettings.ApplicationSettings;

      if (!settings.Contains(Constants.SETT_VOLUME))
      {
        settings.Add(Constants.SETT_VOLUME, state);
      }
      else
      {
        settings[Constants.SETT_VOLUME] = state;
      }
    }

    public static bool GetVolumeState()
    {
      var settings = IsolatedStorageSettings.ApplicationSettings;

      if (settings.Contains(Constants.SETT_VOLUME))
      {
        var val = settings[Constants.SETT_VOLUME].ToString();
        // Boolean.Parse accepts the True/False text that bool.ToString produces.
        return Boolean.Parse(val);
      }
      else
      {
        // Defaults to true until SetVolumeState stores a value. GetOrientationState behaves the
        // same way, while GetUnlockState defaults to false.
        return true;
      }
    }

    public static void SetOrientationState(bool state)
    {
      var settings = IsolatedStorageSettings.ApplicationSettings;

      if (!settings.Contains(Constants.SETT_ORIENTATION))
      {
        settings.Add(Constants.SETT_ORIENTATION, state);
      }
      else
      {
        settings[Constants.SETT_ORIENTATION] = state;
      }
    }

    public static bool GetOrientationState()
    {
      var settings = IsolatedStorageSettings.ApplicationSettings;

      if (settings.Contains(Constants.SETT_ORIENTATION))
      {
        var val = settings[Constants.SETT_ORIENTATION].ToString();
        return Boolean.Parse(val);
      }
      else
      {
        return true;
      }
    }

    public static void SetUnlockState(bool state)
    {
      var settings = IsolatedStorageSettings.ApplicationSettings;

      if (!settings.Contains(Constants.SETT_UNLOCK))
      {
        settings.Add(Constants.SETT_UNLOCK, state);
      }
      else
      {
        settings[Constants.SETT_UNLOCK] = state;
      }
    }

    public static bool GetUnlockState()
    {
      var settings = IsolatedStorageSettings.ApplicationSettings;

      if (settings.Contains(Constants.SETT_UNLOCK))
      {
        var val = settings[Constants.SETT_UNLOCK].ToString();
        return Boolean.Parse(val);
      }
      else
      {
        return false;
      }
    }

    public static void SetLanguage(string lang)
    {
      var settings = IsolatedStorageSettings.ApplicationSettings;

      if (!settings.Contains(Constants.SETT_LANGUAGE))
      {
        settings.Add(Constants.SETT_LANGUAGE, lang);
      }
      else
      {
        settings[Constants.SETT_LANGUAGE] = lang;
      }

      // Mirrors the choice into Constants.Language so GetFbUri builds the matching path without
      // another settings lookup.
      Constants.Language = lang;
    }

    public static string GetLanguage()
    {
      var settings = IsolatedStorageSettings.ApplicationSettings;

      if (settings.Contains(Constants.SETT_LANGUAGE))
      {
        // A stored choice is returned as it is. This branch does not assign Constants.Language,
        // which changes only through SetLanguage.
        return settings[Constants.SETT_LANGUAGE].ToString();
      }
      else
      {
        // With nothing stored, the exact UI culture name decides: cs-CZ gives cs, de-DE gives de,
        // and any other name, such as de-AT, gives en. The result is saved through SetLanguage so
        // that later calls take the stored branch.
        if (Thread.CurrentThread.CurrentUICulture.Name == "cs-CZ")
        {
          SetLanguage(Constants.CULTURE_CZ);
          return Constants.CULTURE_CZ;
        }
        else if (Thread.CurrentThread.CurrentUICulture.Name == "de-DE")
        {
          SetLanguage(Constants.CULTURE_DE);
          return Constants.CULTURE_DE;
        }
        else
        {
          SetLanguage(Constants.CULTURE_US);
          return Constants.CULTURE_US;
        }
      }
    }

    public static void SetSensitivity(double state)
    {
      var settings = IsolatedStorageSettings.ApplicationSettings;

      if (!settings.Contains(Constants.SETT_SENSITIVITY))
      {
        settings.Add(Constants.SETT_SENSITIVITY, state);
      }
      else
      {
        settings[Constants.SETT_SENSITIVITY] = state;
      }
    }

    public static double GetSensitivity()
    {
      var settings = IsolatedStorageSettings.ApplicationSettings;

      if (settings.Contains(Constants.SETT_SENSITIVITY))
      {
        var val = settings[Constants.SETT_SENSITIVITY].ToString();
        // ToString and Double.Parse both use the current culture. A value such as 8.5, written as
        // 8,5 under a Czech culture, therefore parses back under that same culture.
        return Double.Parse(val);
      }
      else
      {
        // Returns 8 without storing it, so this method keeps returning 8 until SetSensitivity is
        // called.
        return 8d;
      }
    }

  }
}
