using UnityEngine;

public class RandomSprite : MonoBehaviour {

    [SerializeField]
    private Sprite[] sprites;

    // Start is called before the first frame update
    void Start()
    {
        // Integer Range excludes the maximum, so every index is valid. This needs at least one
        // sprite.
        GetComponent<SpriteRenderer>().sprite = sprites[Random.Range(0, sprites.Length)];
    }
}
