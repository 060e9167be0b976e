using UnityEngine;

/// <summary>
/// A custom component to facilitate setting a star count where
/// the completed stars are displayed in color, remainder grayed.
/// 
/// Ideally, this could just be accomplished by keeping a list of bools
/// or integers, and applying a corresponding color based on the state.
/// 
/// Unfortunately, I cannot just assign like started[0].color = "bright",
/// instead I must create a separate Blue/Gray star and assign the sprite
/// manually.
/// </summary>
[ExecuteInEditMode]
public class Stars : MonoBehaviour {
    private const int MAX_STARS = 3;

    public UISprite[] stars;
    public ParticleSystem[] starParticles;

    [SerializeField]
    [Range(0, 3)]
    private int count;

    private int previous = -1;

    /// <summary>
    /// Under ExecuteInEditMode this applies inspector changes to count while editing; at runtime it
    /// only acts when count differs from the last value set.
    /// </summary>
    void Update() {
        // When in the editor, we don't have a game loop...
        // So take what we want to set and apply it
        if (count != previous) {
            SetStarCount(count);
        }
    }

    public void SetStarCount(int count) {
        this.count = count;
        previous = count;

        // Always updates 3 sprites, so stars must hold at least 3 entries; a count above 3 lights
        // all of them and below 0 lights none.
        for (int i = 0; i < MAX_STARS; i++) {
            if (i < count) {
                stars[i].spriteName = "star";
                stars[i].color = new Color32(255, 255, 255, 255);
            }
            else {
                stars[i].spriteName = "star_gray";
                stars[i].color = new Color32(111, 111, 111, 185);
            }

            // Turn on/off the corresponding effect...
            if (starParticles != null && i < starParticles.Length && starParticles[i] != null) {
                if (i < count) {
                    starParticles[i].gameObject.SetActive(true);
                }
                else {
                    starParticles[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
