/*
 * Deactivates its own GameObject when a 2D trigger collider carrying any listed tag enters,
 * stopping at the first match.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableObjectBehaviour : MonoBehaviour
{
  [SerializeField]
  private List<string> tags;

  private void OnTriggerEnter2D(Collider2D collision)
  {
    for (int index = 0; index < this.tags.Count; ++index)
    {
      if (collision.CompareTag(this.tags[index]))
      {
        this.gameObject.SetActive(false);
        break;
      }
    }
  }
}
