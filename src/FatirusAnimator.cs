/*
 * Animates the character. Update bobs the body's height and sways its rotation with sine waves,
 * and a coroutine swings both arms at a speed that is re-randomized every few seconds. Tap plays a
 * short squash, and SetFever switches the arms to a fast swing while showing the eyes object.
 */
using UnityEngine;

public class FatirusAnimator : MonoBehaviour
{
    Vector3 rootScale;
    Vector3 bodyScale;

    [SerializeField] private Transform body;
    [SerializeField] private Transform leftArm;
    [SerializeField] private Transform rightArm;
    [SerializeField] private GameObject eyes;

    Coroutine tapCoroutine;
    bool isFeverActive = false;

    float tapSpeed = 0.2f;
    float tapEffect = 0.95f;
    float floatingSpeed = 0.2f;
    float floatingEffect = 0.004f;
    float swingSpeed = 0.33f;
    float swingEffect = 0.5f;
    float feverArmSpeed = 0.02f;

    void Start()
    {
        // The rest scales are cached so the animations can return to them.
        rootScale = transform.localScale;
        bodyScale = body.localScale;
        StartCoroutine(AnimateArms());
    }

    private void Update()
    {
        body.localScale = new Vector3(bodyScale.x, bodyScale.y + Mathf.Sin(Time.time / floatingSpeed) * floatingEffect, bodyScale.z);
        body.localEulerAngles = new Vector3(0, 0, Mathf.Sin(Time.time / swingSpeed) * swingEffect);
    }

    public void SetFever(bool existFever)
    {
        isFeverActive = existFever;
        eyes.SetActive(existFever);
    }

    private System.Collections.IEnumerator AnimateArms()
    {
        // Every 3 to 12 s the arm period is redrawn, and armSpeed = period^1.8 x 0.01 gives about
        // 0.072 at 3 s and 0.88 at 12 s. Time is divided by this value, so larger values swing
        // more slowly; fever uses 0.02.
        const float maxPeriodDuration = 12f;
        const float minPeriodDuration = 3f;

        float armMagnitude = 10;

        float updateTime = 0;
        float periodDuration = 3;
        float armSpeed = 1;


        while (true)
        {
            updateTime += Time.deltaTime;

            // The arms mirror each other: with a magnitude of 10, the left arm ranges from -30 to
            // 10 degrees and the right from -10 to 30.
            leftArm.localEulerAngles = new Vector3(0, 0, Mathf.Sin(Time.time / (isFeverActive ? feverArmSpeed : armSpeed)) * armMagnitude * 2 - armMagnitude);
            rightArm.localEulerAngles = new Vector3(0, 0, Mathf.Sin(Time.time / (isFeverActive ? feverArmSpeed : armSpeed)) * armMagnitude * -2 + armMagnitude);

            if (updateTime > periodDuration)
            {
                updateTime = 0;
                periodDuration = UnityEngine.Random.Range(minPeriodDuration, maxPeriodDuration);
                armSpeed = Mathf.Pow(periodDuration, 1.8f) * 0.01f;
            }

            yield return null;
        }
    }

    public void Tap()
    {
        // A new tap restarts the squash from its smallest scale.
        if (tapCoroutine != null)
        {
            StopCoroutine(tapCoroutine);
        }
        tapCoroutine = StartCoroutine(AnimateTap());
    }

    private System.Collections.IEnumerator AnimateTap()
    {
        float updateTime = 0;
        while (true)
        {
            updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / tapSpeed);

            // Scale grows from 95% back to full over tapSpeed seconds and is then set exactly to
            // rootScale.
            transform.localScale = Vector3.Lerp(rootScale * tapEffect, rootScale, updateTime);

            if (updateTime >= 1)
            {
                transform.localScale = rootScale;
                break;
            }
            yield return null;
        }
    }


}
