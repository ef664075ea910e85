/*
 * Plays a list of GameObjects as frames. Every m_fFrameTime seconds it hides the current frame and
 * shows the next, going back to the first after the last. Play, Stop and Reset control one
 * coroutine started by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MISpriteAnimation : MonoBehaviour 
{
    public float m_fFrameTime;

    public List<GameObject> m_ImageList;

    private int m_iCount = 0;

    public void Play()
    {
        StartCoroutine("PlayAnimation");
    }
    public void Stop()
    {
        StopCoroutine("PlayAnimation");
    }

    public void Reset()
    {
        StopCoroutine("PlayAnimation");

        m_iCount = 0;

        StartCoroutine("PlayAnimation");
    }

    IEnumerator PlayAnimation()
    {
        while (true)
        {
            yield return new WaitForSeconds(m_fFrameTime);

            m_ImageList[m_iCount].SetActive(false);

            // With three images, m_iCount runs 0, 1, 2, 0 and so on.
            if (m_iCount < m_ImageList.Count - 1)
            {
                m_iCount++;
            }
            else
            {
                m_iCount = 0;
            }

            m_ImageList[m_iCount].SetActive(true);
        }
    }
}
