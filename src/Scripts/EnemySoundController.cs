using System;
using UnityEngine;

public class EnemySoundController : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] clips;
    [SerializeField]
    private AudioSource source;
    // Start is called before the first frame update
    void Start()
    {
        // The cast truncates to 0–6, so clips needs at least seven entries.
        source.clip = clips[(int)UnityEngine.Random.Range(0, 6.999f)];
        source.Play();
    }
}
