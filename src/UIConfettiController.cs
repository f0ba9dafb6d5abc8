/*
 * Spawns a burst of confetti from a template at Start, animates it once, then destroys its own
 * GameObject. Gen instantiates maxConfetti children with random sprite, color, scale, spin and a
 * target point within movementRange, keeping each in a Confetti record. Update turns elapsed time
 * over animationTime into a shared progress value and passes it to each record, which moves, spins
 * and fades its piece.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIConfettiController : MonoBehaviour
{
	public class Confetti
	{
		public Transform transform;
		public Image image;
		public Color color;
		public Vector2 positionTarget;
		public float rotationSpeed;
		public float fadeOutThreshold;

		public void Update(float progress, float angularDrag = 0)
		{
			// progress*(2-progress) eases out: at progress 0.5 the piece has covered 0.75 of the
			// way to its target.
			this.transform.localPosition = Vector2.Lerp(Vector2.zero, this.positionTarget, progress * (2 - progress));

			float tAngle = this.transform.eulerAngles.z + Time.deltaTime * this.rotationSpeed;
			this.transform.eulerAngles = new Vector3(0, 0, tAngle);

			// Drag is subtracted once per call rather than scaled by time, so the spin slows by
			// angularDrag each frame and can pass zero into reverse.
			this.rotationSpeed -= angularDrag;
			
			if (progress >= this.fadeOutThreshold)
			{
				// Alpha falls linearly from 1 at the threshold to 0 at progress 1: with threshold
				// 0.6, progress 0.8 gives 0.5.
				this.color.a = Mathf.Lerp(1, 0, (progress - this.fadeOutThreshold) / (1 - this.fadeOutThreshold));
				this.image.color = color;
			}
		}
	}

	public GameObject template;
	public Sprite[] sprites;
	public Color[] colors;

	public int maxConfetti;
    public float movementRange;
    public float minScale;
    public float maxScale;

    public float rotationSpeedMin;
    public float rotationSpeedMax;
	public float angularDrag;

	private float animationProgress;
	private float animationTimeElapsed;

	public float animationTime;
	public float fadeOutProgressThreshold;

	private Confetti[] confetti;
	
	void Start ()
	{
		confetti = new Confetti[maxConfetti];

		Gen();
	}
	
	void Update ()
	{
		if (this.animationProgress <= 1)
		{
			foreach (Confetti c in this.confetti)
			{
				c.Update(this.animationProgress, this.angularDrag);
			}
		}
		else
		{
			Destroy(this.gameObject);
		}

		this.animationTimeElapsed += Time.deltaTime;
		this.animationProgress = this.animationTimeElapsed / this.animationTime;
	}

    public void Gen()
    {
        for(int i = 0; i < maxConfetti; i++)
        {
			GameObject newConfetti = Instantiate(this.template, this.gameObject.transform);

            Vector2 pos = Random.insideUnitCircle * this.movementRange;
            float rotSpeed = Random.Range(this.rotationSpeedMin, this.rotationSpeedMax);
			Image img = newConfetti.GetComponent<Image>();
			float scale = Random.Range(this.minScale, this.maxScale);
			newConfetti.transform.localScale = new Vector3(scale, scale, scale);
			img.sprite = this.sprites[Random.Range(0, this.sprites.Length)];
			img.color = this.colors[Random.Range(0, this.colors.Length)];

			this.confetti[i] = new Confetti() { transform = newConfetti.transform, image = img, color = img.color, positionTarget = pos, rotationSpeed = rotSpeed, fadeOutThreshold = this.fadeOutProgressThreshold };
        }
    }
}
