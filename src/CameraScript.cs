/*
 * Moves the orthographic game camera after the main player. Each frame, Update retargets to
 * GameController's current main player and, while the game is playing, eases toward a point
 * offsetY above it. It keeps x at 0 when several players exist or a two-line or teleport line is
 * active. SetPosition snaps straight to the player, SetCameraZoom animates the orthographic size,
 * and SetRotate and ResetRotate manage the stored rotation values.
 */
using UnityEngine;
using System.Collections;

public class CameraScript : MonoBehaviour
{
    public static CameraScript Instance;
    public Transform target;
    /// <summary>
    /// Fraction of the remaining distance covered per frame, so the follow speed depends on frame
    /// rate.
    /// </summary>
    private float followSpeed = 0.02f;
    public float offsetY;

    private bool isRotating;
    private float currRotate;
    private float newRotate;
    private float totalTimeRotate;
    private float elapsedTimeRotate;

    public enum CameraMoveType
    {
        NORMAL,
        X_FOLLOW,
        ROTATE
    }

    public CameraMoveType cameraMoveType = CameraMoveType.NORMAL;

    Camera mainCamera;
    private bool isStartZoom;
    private float lastZoom;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        currRotate = 0;
        newRotate = 0;
        totalTimeRotate = 0;
        elapsedTimeRotate = 0;
        mainCamera = GetComponent<Camera>();
        mainCamera.orthographicSize = GSetting.StartGameCameraZoom;
    }

    void Update()
    {
        // Picks up a replaced main player without a separate target assignment.
        if (GameController.Instance.MainPlayer &&
            target != GameController.Instance.MainPlayer.transform)
        {
            target = GameController.Instance.MainPlayer.transform;
        }

        if (target && GameController.Instance.isPlaying)
        {
            float newY = target.position.y + offsetY;
            float newX = 0;
            if (GameController.Instance.ListPlayer.Count >= 2 ||
                GameController.Instance.MainPlayer.isTwoLine ||
                GameController.Instance.MainPlayer.isTeleportLine)
            {
                newX = 0;
            }
            else
            {
                newX = target.position.x;
            }

            Vector3 newPos = new Vector3(newX, newY, transform.position.z);
            // Each frame closes 2% of the gap: 10 units behind gives a step of 0.2, then 0.196,
            // and so on.
            float xAxisValue = (newPos.x - this.transform.position.x) * this.followSpeed;
            float yAxisValue = (newPos.y - this.transform.position.y) * this.followSpeed;
            var currenPos = this.transform.position;
            currenPos += yAxisValue * Vector3.up;
            currenPos += xAxisValue * Vector3.right;
            transform.position = currenPos;
        }
    }

    public void SetPosition(Vector3 playerPos)
    {
        float newY = playerPos.y + offsetY;
        Vector3 newPos = new Vector3(0, newY, transform.position.z);
        transform.position = newPos;
    }

    public void SetRotate(float rotate, float time = 1.0f)
    {
        currRotate = transform.GetRotation2D(Space.World);
        float playerZ = GameController.Instance.MainPlayer.transform.GetRotation2D(Space.World);
        // A rotate value of -1 selects 0 as the target; any other value is taken relative to the
        // main player's current z rotation.
        newRotate = rotate != -1 ? rotate + playerZ : 0;
        elapsedTimeRotate = 0;
        totalTimeRotate = time;
    }

    public void ResetRotate()
    {
        isRotating = false;
        currRotate = 0;
        newRotate = 0;
        totalTimeRotate = 0;
        elapsedTimeRotate = 0;
        this.transform.rotation = Quaternion.identity;
    }

    public void SetCameraZoom(float zoom, float timer)
    {
        // A request for the zoom already asked for is ignored; lastZoom starts at 0.
        if (zoom != lastZoom)
        {
            Debug.Log("SetCameraZoom " + zoom);
            lastZoom = zoom;
            StartCoroutine(_CameraZoom(zoom, timer));
        }
    }

    IEnumerator _CameraZoom(float zoom, float timer)
    {
        isStartZoom = false;
        float currZoom = mainCamera.orthographicSize;
        if (timer > 0.0f)
        {
            float t = 0.0f;
            // The step is computed once from the frame time at the start: a 0.5 s zoom at 60 fps
            // gives about 0.033 per frame, roughly 30 frames.
            float delta = Time.smoothDeltaTime / timer;

            while (t < 1.0f)
            {
                t += delta;
                float size = Mathf.Lerp(currZoom, zoom, t);

                mainCamera.orthographicSize = size;
                yield return null;
            }
        }

        // Sets the exact target, which is the only step taken when timer is zero or less.
        mainCamera.orthographicSize = zoom;
    }
}
