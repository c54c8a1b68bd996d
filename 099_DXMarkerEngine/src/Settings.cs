/*
 * Keeps the beacon options in memory and moves them to and from a DecoupledStorage section named
 * "Beacons", with one key per option. The constructor loads at once, so a new instance already
 * reflects the stored values. The parameterless Load and Store open OptMarkers.Storage and dispose
 * it after that one call. Setters only change the field and write nothing, so changes reach
 * storage only through Store.
 */
using System;
using DevExpress.SolriNex.Core;
using System.Drawing;

namespace DX_MarkerEngine
{
	public class Settings
	{
		#region Section "Beacons"
		private bool _BeaconsEnabled;
		private bool _BeaconColorMatchesMarker;
		private Color _BeaconColor;
        /// <summary>
        /// Default beacon colour; it is static readonly rather than const because Color cannot be a
        /// constant.
        /// </summary>
        private static readonly Color CLR_BeaconColor = Color.SlateBlue;
		private int _BeaconDuration;

		private const string SEC_Beacons            = "Beacons";
		private const string KEY_BeaconsEnabled     = "Enabled";
		private const string KEY_BeaconColorMatchesMarker    = "ColorMatchesMarker";
		private const string KEY_BeaconColor        = "Color";
		private const string KEY_BeaconDuration     = "Duration";

		/// <summary>
		/// These defaults are passed as the fallback argument of each Read call and are restored by
		/// ResetToDefaults.
		/// </summary>
		private const bool BOOL_BeaconsEnabled               = true;
		private const bool BOOL_BeaconColorMatchesMarker     = true;
		private const int INT_BeaconDuration                 = 700;
		#endregion

		public Settings()
		{
			Load();
		}

		public void Load()
		{
			using (DecoupledStorage storage = OptMarkers.Storage)
			{
				Load(storage);
			}
		}

		public void Load(DecoupledStorage storage)
		{
			// When the parameterless overload is used, a null OptMarkers.Storage shows up here as
			// ArgumentNullException.
			if (storage == null)
				throw new System.ArgumentNullException("storage");
			_BeaconsEnabled                = storage.ReadBoolean(SEC_Beacons, KEY_BeaconsEnabled, BOOL_BeaconsEnabled);
			_BeaconColorMatchesMarker      = storage.ReadBoolean(SEC_Beacons, KEY_BeaconColorMatchesMarker, BOOL_BeaconColorMatchesMarker);
			_BeaconColor                   = storage.ReadColor(SEC_Beacons, KEY_BeaconColor, CLR_BeaconColor);
			_BeaconDuration                = storage.ReadInt32(SEC_Beacons, KEY_BeaconDuration, INT_BeaconDuration);
        }

		public void Store()
        {
            using (DecoupledStorage storage = OptMarkers.Storage)
            {
                Store(storage);
            }
        }

        public void Store(DecoupledStorage storage)
        {
            if (storage == null)
                throw new System.ArgumentNullException("storage");
            storage.WriteBoolean(SEC_Beacons, KEY_BeaconsEnabled, _BeaconsEnabled);
            storage.WriteBoolean(SEC_Beacons, KEY_BeaconColorMatchesMarker, _BeaconColorMatchesMarker);
            storage.WriteColor(SEC_Beacons, KEY_BeaconColor, _BeaconColor);
            storage.WriteInt32(SEC_Beacons, KEY_BeaconDuration, _BeaconDuration);
		}

		/// <summary>
		/// Restores the in-memory values only; call Store afterwards to persist them.
		/// </summary>
		public void ResetToDefaults()
		{
			_BeaconsEnabled						= BOOL_BeaconsEnabled;
			_BeaconColorMatchesMarker			= BOOL_BeaconColorMatchesMarker;
			_BeaconColor						= CLR_BeaconColor;
			_BeaconDuration						= INT_BeaconDuration;
		}

		public bool BeaconsEnabled
		{
			get { return _BeaconsEnabled; }
			// The equality check only skips a redundant assignment; no change notification is
			// raised by any setter.
			set { if (_BeaconsEnabled == value) return; _BeaconsEnabled = value; }
		}

		public bool BeaconColorMatchesMarker
		{
			get { return _BeaconColorMatchesMarker; }
			set { if (_BeaconColorMatchesMarker == value) return; _BeaconColorMatchesMarker = value; }
        }

		public Color BeaconColor
		{
			get { return _BeaconColor; }
			set { if (_BeaconColor == value) return; _BeaconColor = value; }
		}

		public int BeaconDuration
		{
			get { return _BeaconDuration; }
			set { if (_BeaconDuration == value) return; _BeaconDuration = value; }
        }
    }
}
