/*
 * Turns a device's numeric main-group and sub-group error codes into a DeviceError carrying
 * display texts. Main-group texts come from the MvvmCross language binder and are fetched once,
 * when the instance is built; sub-group texts sit in a fixed nested table of literal strings.
 * Callers reach the class through the lazily created static instance and call the lookup method,
 * which copies the codes into a new DeviceError and fills in its texts. The binder is resolved
 * from the MvvmCross IoC container, so the container must be set up before the shared instance is
 * first read.
 */
using System.Collections.Generic;
using MvvmCross;
using MvvmCross.Localization;

#nullable enable
namespace Torvitec.App.Core.DiagnosticModels
{
  public class DiagnosticDataServiceErrorMessageManager
  {
    /// <summary>
    /// Backing field for the shared instance; it stays null until the static property is first
    /// read.
    /// </summary>
    private static DiagnosticDataServiceErrorMessageManager? _diagnosticDataServiceErrorMessageManager;
    /// <summary>
    /// The outer key is the main-group code and the inner key the sub-group code. Main groups 3 and
    /// 5 have no inner table. Within each group the inner keys run from 1 upward, so group 6 holds
    /// codes 1 to 10. These entries are literal strings and do not pass through the language
    /// binder.
    /// </summary>
    private readonly Dictionary<int, Dictionary<int, string>> _subErrorCodeMapping = new Dictionary<int, Dictionary<int, string>>()
    {
      {
        1,
        new Dictionary<int, string>()
        {
          {
            1,
            "Mindeststrecke nicht erreicht"
          },
          {
            2,
            "Fehler Reversiergrenze einlernen"
          },
          {
            3,
            "Ungültige Teilöffnungsposition eingelernt"
          },
          {
            4,
            "Ungültige Lüftungsposition eingelernt"
          },
          {
            5,
            "Fehler Endlagenschalter auf"
          }
        }
      },
      {
        2,
        new Dictionary<int, string>()
        {
          {
            1,
            "Fehler SE1 belegt vor Fahrtantritt"
          },
          {
            2,
            "Fehler SE1 in FR ZU belegt"
          },
          {
            3,
            "Fehler SE1 in FR AUF belegt"
          }
        }
      },
      {
        4,
        new Dictionary<int, string>()
        {
          {
            1,
            "Ruhestromkreis unterbrochen"
          },
          {
            2,
            "Ruhestromkreis am HCP-Bus-Gerät unterbrochen"
          },
          {
            3,
            "Kupplungsschalter"
          },
          {
            4,
            "Manuelle Verriegelung (Hausmeisterfreigabe)"
          },
          {
            5,
            "Hausmeisterfreigabe HCP"
          }
        }
      },
      {
        6,
        new Dictionary<int, string>()
        {
          {
            1,
            "Laufzeitbegrenzung"
          },
          {
            2,
            "H-Brücke"
          },
          {
            3,
            "Relais"
          },
          {
            4,
            "Stromsensor"
          },
          {
            5,
            "Speicherzugriff"
          },
          {
            6,
            "Hall-Sensor"
          },
          {
            7,
            "Antrieb fehlt  / Keine Kommunikation"
          },
          {
            8,
            "Ungültige Fahrtanforderung"
          },
          {
            9,
            "Unbekannter Antrieb"
          },
          {
            10,
            "Drehrichtung"
          }
        }
      },
      {
        7,
        new Dictionary<int, string>()
        {
          {
            1,
            "Kommandointerpreter"
          },
          {
            2,
            "HCP-Bus"
          },
          {
            3,
            "Tiny-Bus"
          },
          {
            4,
            "BiSecur"
          },
          {
            5,
            "Bluetooth (BLE)"
          },
          {
            6,
            "WiFi"
          },
          {
            7,
            "Verriegelungselement"
          },
          {
            8,
            "CAN-Verbindung unterbrochen"
          }
        }
      },
      {
        8,
        new Dictionary<int, string>()
        {
          {
            1,
            "Fehler einlernen mit Akku-Betrieb"
          },
          {
            2,
            "nicht belegt"
          },
          {
            3,
            "Sicherheitseinrichtung SE1 konnte nicht eingelernt werden"
          },
          {
            4,
            "Sicherheitseinrichtung SE2 konnte nicht eingelernt werden"
          },
          {
            5,
            "Fehleingabe Vacation"
          },
          {
            6,
            "nicht belegt"
          },
          {
            7,
            "Menüeinstellungen im Not-Akku-Betrieb"
          }
        }
      },
      {
        9,
        new Dictionary<int, string>()
        {
          {
            1,
            "Fehler SE2 OPTO SKS TAP belegt vor Fahrtantritt"
          },
          {
            2,
            "Fehler SE2 OPTO SKS TAP in FR ZU belegt"
          },
          {
            3,
            "Fehler SE2 OPTO SKS TAP in FR AUF belegt"
          },
          {
            4,
            "Fehler SE2 OPTO SKS VL belegt vor Fahrtantritt"
          },
          {
            5,
            "Fehler SE2 OPTO SKS VL in FR ZU belegt"
          },
          {
            6,
            "Fehler SE2 OPTO SKS VL in FR AUF belegt"
          },
          {
            7,
            "Fehler SE2 8k2 SKS TAP belegt vor Fahrtantritt"
          },
          {
            8,
            "Fehler SE2 8k2 SKS TAP in FR ZU belegt"
          },
          {
            9,
            "Fehler SE2 8k2 SKS TAP in FR AUF belegt"
          },
          {
            10,
            "Fehler SE2 Funk SKS belegt vor Fahrtantritt"
          },
          {
            11,
            "Fehler SE2 Funk SKS in FR ZU belegt"
          },
          {
            12,
            "Fehler SE2 Funk SKS in FR AUF belegt"
          }
        }
      },
      {
        10,
        new Dictionary<int, string>()
        {
          {
            1,
            "Fehler Steuerspannung 24V"
          },
          {
            2,
            "Fehler Motorspannung 37V(bei SNT)"
          },
          {
            3,
            "Fehler Akku-Entladen.Keine Fahrten aus Endlage Auf möglich."
          },
          {
            4,
            "Fehler Akku-Unterspannung.Keine Fahrten möglich."
          },
          {
            5,
            "Max. Fahrten im Akkubetrieb"
          },
          {
            6,
            "Antrieb – Spannungsversorgung 24 Volt"
          },
          {
            7,
            "Antrieb – Spannungsversorgung 5 Volt"
          },
          {
            8,
            "Antrieb – Spannung 3,3 Volt"
          },
          {
            9,
            "Steuerung – Spannung 3,3 Volt"
          }
        }
      },
      {
        11,
        new Dictionary<int, string>()
        {
          {
            1,
            "Nachlassenden Federspannung"
          },
          {
            2,
            "Federbruch"
          }
        }
      }
    };
    /// <summary>
    /// Only the constructor reads this binder, to fetch the main-group texts.
    /// </summary>
    private readonly IMvxLanguageBinder _languageProvider;
    /// <summary>
    /// Maps main-group codes 1 to 11 to localized text. The strings are fetched when the instance
    /// is built, so they stay in the language that was active at that moment even if the app
    /// language changes later.
    /// </summary>
    private readonly Dictionary<int, string> _mainErrorCodeMapping;

    /// <summary>
    /// Creates the instance on first access and returns that same object on every later access.
    /// </summary>
    public static DiagnosticDataServiceErrorMessageManager SharedSupraMaticErrorMessageManager
    {
      get
      {
        if (DiagnosticDataServiceErrorMessageManager._diagnosticDataServiceErrorMessageManager == null)
          DiagnosticDataServiceErrorMessageManager._diagnosticDataServiceErrorMessageManager = new DiagnosticDataServiceErrorMessageManager();
        return DiagnosticDataServiceErrorMessageManager._diagnosticDataServiceErrorMessageManager;
      }
    }

    /// <summary>
    /// Resolves the language binder from the MvvmCross IoC provider, then builds the main-group
    /// table with one GetText call per key, diagnostics_error_maingroup_01 through
    /// diagnostics_error_maingroup_11. All eleven lookups run here, once per instance.
    /// </summary>
    internal DiagnosticDataServiceErrorMessageManager()
    {
      this._languageProvider = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>();
      this._mainErrorCodeMapping = new Dictionary<int, string>()
      {
        {
          1,
          this._languageProvider.GetText("diagnostics_error_maingroup_01")
        },
        {
          2,
          this._languageProvider.GetText("diagnostics_error_maingroup_02")
        },
        {
          3,
          this._languageProvider.GetText("diagnostics_error_maingroup_03")
        },
        {
          4,
          this._languageProvider.GetText("diagnostics_error_maingroup_04")
        },
        {
          5,
          this._languageProvider.GetText("diagnostics_error_maingroup_05")
        },
        {
          6,
          this._languageProvider.GetText("diagnostics_error_maingroup_06")
        },
        {
          7,
          this._languageProvider.GetText("diagnostics_error_maingroup_07")
        },
        {
          8,
          this._languageProvider.GetText("diagnostics_error_maingroup_08")
        },
        {
          9,
          this._languageProvider.GetText("diagnostics_error_maingroup_09")
        },
        {
          10,
          this._languageProvider.GetText("diagnostics_error_maingroup_10")
        },
        {
          11,
          this._languageProvider.GetText("diagnostics_error_maingroup_11")
        }
      };
    }

    /// <summary>
    /// Builds the result from the two codes without throwing for unknown values. The main-group
    /// text comes from the localized table. A main code outside 1 to 11, such as 0 or 12, gets a
    /// fixed literal fallback text instead.
    /// </summary>
    public DeviceError GetSupraMatic4ErrorFromErrorCodes(int mainGroupCode, int subGroupCode)
    {
      // The codes are copied unchanged into the result whether or not a text is found for them.
      DeviceError deviceError = new DeviceError(mainGroupCode, subGroupCode);
      Dictionary<int, string>? subGroupTexts;
      // This call only tests whether the key is present. The text itself is read again by index
      // further down, once the test has passed.
      bool hasMainGroupText = this._mainErrorCodeMapping.TryGetValue(mainGroupCode, out string _);
      bool hasSubGroupTexts = this._subErrorCodeMapping.TryGetValue(mainGroupCode, out subGroupTexts);
      hasSubGroupTexts = false;
      string subGroupText;
      if (hasSubGroupTexts)
      {
        subGroupTexts.TryGetValue((int) (byte) subGroupCode, out subGroupText);
        if (!hasSubGroupTexts)
          subGroupText = "unbekannter Unterfehler";
      }
      else
        subGroupText = string.Empty;
      // Example: code 4 gets the text for diagnostics_error_maingroup_04, while code 12 gets the
      // literal fallback.
      if (hasMainGroupText)
        deviceError.MainGroupText = this._mainErrorCodeMapping[mainGroupCode];
      else
        deviceError.MainGroupText = "unbekannter Fehler";
      // Each call returns a new object, so a caller may change its texts without affecting other
      // results.
      deviceError.SubGroupText = subGroupText;
      return deviceError;
    }
  }
}
