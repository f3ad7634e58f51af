using UnityEngine;

[RequireComponent (typeof (GUIText))]
public class CarGUI : MonoBehaviour
{
	/// <summary>
	/// Multiplying speed by this gives the value the display labels as mph.
	/// </summary>
	private const float MphtoMps = 2.237f;
	public CarController car;
	/// <summary>
	/// Revs and throttle use the percent format, so 0.5 shows as 50%.
	/// </summary>
	string display = "{0:0} mph \nGear: {1:0}/{2:0}\nRevs {3:0%}\nThrottle: {4:0%}\n";
	
	private void Update ()
	{
		object[] args = new object[] {
			car.CurrentSpeed * MphtoMps, // The first argument is the speed in miles per hour.
			car.GearNum + 1, // The second is the gear number which starts from 0 so we need to add 1.
			car.NumGears, // The third is the number of gears available on the car.
			car.RevsFactor, // The fourth value is the revs between 0 and 1.
			car.AccelInput // The fifth value is the throttle between 0 and 1.
		};
		GetComponent<GUIText> ().text = string.Format (display, args);
	}
}
