using System.Collections;
using UnityEngine;

public class SkidTrail : MonoBehaviour
{
	[SerializeField]
	private float persistTime;
	[SerializeField]
	private float fadeDuration;
	private float startAlpha;
	
	
	/// <summary>
	/// Each segment checks once per second whether it has been detached.
	/// </summary>
	private IEnumerator Start() {
		while (true) {
			yield return new WaitForSeconds(1);
			
			if (transform.parent == null) {
				// if not attached to a wheel, it means it's static and left behind from previous instances of skid marks
				// only allow the first non-attached segment to run a slow fade coroutine
				Color startCol = renderer.material.color;
				yield return new WaitForSeconds (persistTime);
				
				// alpha fade out
				float timer = Time.time;
				while (Time.time < timer + fadeDuration)
				{
					float newAlpha = Mathf.InverseLerp(timer, timer + fadeDuration, Time.time);
					// Only alpha is scaled; halfway through the fade it is half of startCol's
					// alpha.
					renderer.material.color = startCol * new Color (1, 1, 1, 1 - newAlpha);
					yield return null;
				}

				// With a fadeDuration of 0 the loop is skipped and the segment is destroyed right
				// after persistTime.
				Destroy (gameObject);
			}
		}
	}
}
