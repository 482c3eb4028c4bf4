/*
 * Copies a player weapon's dispersion and recoil values into two read-only sets: one for hip fire
 * and one for zoomed aim. The AccuracyDataSet constructor chooses which group of PlayerWeaponRef
 * fields to copy, using the zoom_ fields for aiming. AccuracyDataProvider builds both sets in its
 * constructor. Because the values are copied as floats, later changes to the weapon reference do
 * not reach these sets.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Holds ten accuracy values taken from one aiming mode of a PlayerWeaponRef.
	/// </summary>
	public class AccuracyDataSet
	{

        /// <summary>
        /// The mode is fixed at construction. Each set holds only one mode, and nothing here
        /// switches it later.
        /// </summary>
        public AccuracyDataSet(PlayerWeaponRef weaponRef, bool zoomed)
        {

            if (zoomed)
            {
                InitByZoom(weaponRef);
            }
            else
            {
                InitByHip(weaponRef);
            }
        }
        /// <summary>
        /// Setters are private, so values can only come from the Init methods called by the
        /// constructor.
        /// </summary>
        public float dispersion { get; private set; }                       //weapon characteristic
		public float maxDispersion { get; private set; }                    //weapon characteristic
        public float dispersion_inc_by_shot { get; private set; }           //weapon characteristic
		public float dispersion_inc_by_moving { get; private set; }         //weapon/mechanic characteristic
		public float dispersion_dec_per_sec { get; private set; }           //weapon characteristic

		/// <summary>
		/// Recoil values are copied as they are. The max fields are stored alongside them, and
		/// nothing here clamps one against the other.
		/// </summary>
		public float recoil_vertical { get; private set; }                  //weapon characteristic
		public float recoil_vertical_max { get; private set; }              //weapon characteristic
		public float recoil_horizontal { get; private set; }                //weapon characteristic
		public float recoil_horizontal_max { get; private set; }            //weapon characteristic
        public float recoil_dec_per_sec { get; private set; }               //weapon characteristic

        /// <summary>
        /// Reads only the zoom_ prefixed fields, which describe aimed fire.
        /// </summary>
        private void InitByZoom(PlayerWeaponRef weaponRef)
        {
            dispersion = weaponRef.zoom_dispersion;                             //weapon characteristic
            maxDispersion = weaponRef.zoom_maxDispersion;                       //weapon characteristic
            dispersion_inc_by_shot = weaponRef.zoom_dispersion_inc_by_shot;     //weapon characteristic
            dispersion_inc_by_moving = weaponRef.zoom_dispersion_inc_by_moving; //weapon/mechanic characteristic
            dispersion_dec_per_sec = weaponRef.zoom_dispersion_dec_per_sec;     //weapon characteristic

            recoil_vertical = weaponRef.zoom_recoil_vertical;                   //weapon characteristic
            recoil_vertical_max = weaponRef.zoom_recoil_vertical_max;           //weapon characteristic
            recoil_horizontal = weaponRef.zoom_recoil_horizontal;               //weapon characteristic
            recoil_horizontal_max = weaponRef.zoom_recoil_horizontal_max;       //weapon characteristic
            recoil_dec_per_sec = weaponRef.zoom_recoil_dec_per_sec;             //weapon characteristic

        }

        /// <summary>
        /// Mirrors InitByZoom field for field, without the zoom_ prefix. A field added to one
        /// method must also be added to the other, or that mode keeps its default of zero.
        /// </summary>
        private void InitByHip(PlayerWeaponRef weaponRef) 
        {
            dispersion = weaponRef.dispersion;                                  //weapon characteristic
            maxDispersion = weaponRef.maxDispersion;                            //weapon characteristic
            dispersion_inc_by_shot = weaponRef.dispersion_inc_by_shot;          //weapon characteristic
            dispersion_inc_by_moving = weaponRef.dispersion_inc_by_moving;      //weapon/mechanic characteristic
            dispersion_dec_per_sec = weaponRef.dispersion_dec_per_sec;          //weapon characteristic

            recoil_vertical = weaponRef.recoil_vertical;                        //weapon characteristic
            recoil_vertical_max = weaponRef.recoil_vertical_max;                //weapon characteristic
            recoil_horizontal = weaponRef.recoil_horizontal;                    //weapon characteristic
            recoil_horizontal_max = weaponRef.recoil_horizontal_max;            //weapon characteristic
            recoil_dec_per_sec = weaponRef.recoil_dec_per_sec;                  //weapon characteristic
        }

    }

    /// <summary>
    /// Both sets are built up front from the same reference, so callers choose a mode by reading
    /// hip or zoom rather than by passing a flag.
    /// </summary>
    public class AccuracyDataProvider
    {
        public AccuracyDataSet hip { get; private set; }
        public AccuracyDataSet zoom { get; private set; }

        public AccuracyDataProvider(PlayerWeaponRef weaponRef)
        {
            hip = new AccuracyDataSet(weaponRef, false);
            zoom = new AccuracyDataSet(weaponRef, true);
        }
    }


}
