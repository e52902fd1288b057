using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// State shared between the menu, the game and the UI scenes, and the timed UI animations they
/// start.
/// </summary>
public static class Menu
{
    /// <summary>
    /// The id of the level last started; 0 before any.
    /// </summary>
    public static int lastLevel = 0;

    /// <summary>
    /// Menu position (index + 1) to level id.
    /// </summary>
    public static int[] levelMapping = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18 };

    /// <summary>
    /// Raised when the level last started has been finished.
    /// </summary>
    public static bool finishedLastLevelSignal = false;

    private enum AnimationKind { Move, Active, Color }

    private class Animation
    {
        public AnimationKind kind;
        public GameObject obj;
        public float start;
        public float duration;
        public bool started;
        public Vector3 fromPosition;
        public Vector3 toPosition;
        public bool active;
        public Color fromColor;
        public Color toColor;
    }

    private static List<Animation> animations = new List<Animation>();

    /// <summary>
    /// The start-up shared by the game and UI scenes: the save, the audio and the store. Each part
    /// keeps its state when called again.
    /// </summary>
    public static void commonInit()
    {
        PlayerSave.init();
        AudioLib.load();
        AudioPlayer.init();
        Products.init();
    }

    /// <summary>
    /// After delay seconds, moves obj over duration seconds to where target was at this call.
    /// </summary>
    public static void animate(GameObject obj, GameObject target, float duration, float delay)
    {
        animations.Add(new Animation { kind = AnimationKind.Move, obj = obj, start = Time.time + delay, duration = duration, toPosition = target.transform.position });
    }

    /// <summary>
    /// Sets obj active or inactive once delay and duration have passed.
    /// </summary>
    public static void animateActive(GameObject obj, bool active, float duration, float delay)
    {
        animations.Add(new Animation { kind = AnimationKind.Active, obj = obj, start = Time.time + delay, duration = duration, active = active });
    }

    /// <summary>
    /// After delay seconds, fades obj over duration seconds to color: the alpha of its CanvasGroup,
    /// or else the color of its Image.
    /// </summary>
    public static void animateColor(GameObject obj, Color color, float duration, float delay)
    {
        animations.Add(new Animation { kind = AnimationKind.Color, obj = obj, start = Time.time + delay, duration = duration, toColor = color });
    }

    /// <summary>
    /// Advances the animations; each one starts from obj's state when its delay has passed and is
    /// dropped when done or when obj has been destroyed.
    /// </summary>
    public static void updateAnimations()
    {
        for (int i = 0; i < animations.Count; i++)
        {
            Animation animation = animations[i];
            if (animation.obj == null)
            {
                animations.RemoveAt(i--);
                continue;
            }
            if (Time.time < animation.start)
            {
                continue;
            }

            CanvasGroup canvasGroup = animation.obj.GetComponent<CanvasGroup>();
            Image image = animation.obj.GetComponent<Image>();
            if (!animation.started)
            {
                animation.started = true;
                animation.fromPosition = animation.obj.transform.position;
                if (canvasGroup != null)
                {
                    animation.fromColor = new Color(1f, 1f, 1f, canvasGroup.alpha);
                }
                else if (image != null)
                {
                    animation.fromColor = image.color;
                }
            }

            float t = animation.duration > 0f ? Mathf.Clamp01((Time.time - animation.start) / animation.duration) : 1f;
            switch (animation.kind)
            {
                case AnimationKind.Move:
                    animation.obj.transform.position = Vector3.Lerp(animation.fromPosition, animation.toPosition, t);
                    break;
                case AnimationKind.Active:
                    if (t >= 1f)
                    {
                        animation.obj.SetActive(animation.active);
                    }
                    break;
                case AnimationKind.Color:
                    Color color = Color.Lerp(animation.fromColor, animation.toColor, t);
                    if (canvasGroup != null)
                    {
                        canvasGroup.alpha = color.a;
                    }
                    else if (image != null)
                    {
                        image.color = color;
                    }
                    break;
            }

            if (t >= 1f)
            {
                animations.RemoveAt(i--);
            }
        }
    }
}
