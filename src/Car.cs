/*
 * Data record for one drivable car, filled from the car XML or built for a fixed scene car.
 * Tweaked and IdToUse read the global GameStateManager flag on each access, so the id they give
 * follows that flag.
 */
using UnityEngine;

/// <summary>
/// Represents a car that the player can drive
/// </summary>
public class Car
{
    public int Id;
    public int TweakedId;
    public string Name;
    public string Description;
    public string Prefab;
    public float UIModelScale;
    public float UIHorsepower;

    public Car()
    {

    }
    public Car(int id, int tweakedId, string name, string desc, string prefab)
    {
        this.Id = id;
        this.TweakedId = tweakedId;
        this.Name = name;
        this.Description = desc;
        this.Prefab = prefab;
    }

	public bool Tweaked
	{
		get {
			return GameStateManager.Instance.PlayWithTweakedCar;
		}
	}
	
	public int IdToUse
	{
		get {
			if(GameStateManager.Instance.PlayWithTweakedCar) return TweakedId;
			else return Id;
		}
	}
}
