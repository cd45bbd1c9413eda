/*
 * Declares an empty internal class, TutorialStep, with no members.
 */
using UnityEngine;

class TutorialStep
{
}
