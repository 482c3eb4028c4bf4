/*
 * Each frame, writes the current weapon's heat ratio and overheatedColor into the _Value and
 * _Color properties of the UITexture's dynamic material, which drives an overheat gauge.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;

public class HUDWeaponOverheat : MonoBehaviour 
{
    public Color overheatedColor = Color.red;

    UITexture _texture;

	protected void Awake()
	{
		_texture = GetComponent<UITexture>();
		Assertion.Check(_texture != null, "HUDWeaponOverheat.cs: Can't find uitexture!");
	}

	void Update()
	{
		var weapon = GameplayController.PlayerController.WeaponController.CurrentWeapon;
		// Weapons with an overheat time of zero or less are skipped, which keeps the division
		// defined. For example, 1.5 s of heat against a 3 s limit gives 0.5.
		if (weapon.overheat_time <= 0) return;

        try
        {
            float oht = weapon.currentHeatTime / weapon.overheat_time;
            _texture.drawCall.dynamicMaterial.SetFloat("_Value", oht);
            _texture.drawCall.dynamicMaterial.SetColor("_Color", overheatedColor);
        }
        catch (System.Exception e)
        {
            ADebug.LogError("DDD: HUDWeaponOverheat.Update -> " + e);
        }
	}
}
