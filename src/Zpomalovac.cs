/*
 * At start, sets the speed of the assigned Animator, or of an Animator on the same object, once to
 * rychlostAnimace; later edits to the field have no effect.
 */
using UnityEngine;

public class Zpomalovac : MonoBehaviour
{
    [Tooltip("Sem přetáhni postavu (nebo se to najde samo, pokud to na ni hodíš)")]
    public Animator animator;

    [Tooltip("1 = normální rychlost, 0.3 = filmově pomalé")]
    public float rychlostAnimace = 0.3f;

    void Start()
    {
        if (animator == null) { animator = GetComponent<Animator>(); }
        if (animator != null) { animator.speed = rychlostAnimace; }
    }
}
