/*
 * Hands out a fixed number of numbered tickets. Each ticket is reusable only after its own
 * cooldown since it was returned, and a pool-wide cooldown follows every acquisition. The
 * constructor shuffles the tickets into the free list. GetTicket takes the first free ticket that
 * passes both checks, and the holder's Return stamps the time and calls OnReturnTicket to append
 * it back. CheckTicket runs the same test without taking anything, and DebugOnGUI draws one bar
 * cell per ticket.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Zenmetor.ContractKiller3.AI
{
    public class TicketPool : ITicketPool
    {
        /// <summary>
        /// Return records Time.time before calling back, so the local cooldown counts from the
        /// moment of return.
        /// </summary>
        class TicketImpl : ITicket
        {
            Action<TicketImpl> _onReturn;
            public TicketImpl(int number, Action<TicketImpl> onReturn)
            {
                this.number = number;
                _onReturn = onReturn;
            }

            public int number { get; private set; }
            /// <summary>
            /// Starts at 0, so a fresh ticket becomes available only once Time.time exceeds the
            /// ticket cooldown; with a 1 s cooldown, nothing is handed out during the first second.
            /// </summary>
            public float returnTimeStamp = 0f;

            public void Return()
            {
                returnTimeStamp = Time.time;

                if (_onReturn != null)
                {
                    _onReturn(this);
                }
            }
        }

        float _ticketCooldown;
        float _globalCooldown;

        int _totalTicketsCount;
        /// <summary>
        /// Also starts at 0, so the global cooldown applies from time zero as well.
        /// </summary>
        float _lastTicketAcquiredTimeStamp;

        List<TicketImpl> _freeTickets;

        public TicketPool(int size, float ticketCooldown, float globalCooldown)
        {
            _ticketCooldown = ticketCooldown;
            _globalCooldown = globalCooldown;

            _freeTickets = new List<TicketImpl>(size);

            var ticketsTmp = new List<TicketImpl>(size);

            for (int i = 0; i < size; ++i)
            {
                var t = new TicketImpl(i, OnReturnTicket);

                ticketsTmp.Add(t);
            }

            // Picking and removing at random shuffles the tickets, so which ticket numbers come
            // out first differs between pools.
            while (ticketsTmp.Count > 0)
            {
                var rnd = UnityEngine.Random.Range(0, ticketsTmp.Count);
                _freeTickets.Add(ticketsTmp[rnd]);
                ticketsTmp.RemoveAt(rnd);
            }

            _totalTicketsCount = _freeTickets.Count;
        }

        public ITicket GetTicket()
        {
            return GetTicket(0f);
        }

        public ITicket GetTicket(float priority01)
        {
            var result = FindTicket(priority01);

            if (result != null)
            {
                // Removing the ticket keeps it from being found again until Return appends it; the
                // timestamp starts the global cooldown.
                _freeTickets.Remove(result);
                _lastTicketAcquiredTimeStamp = Time.time;
            }

            return result;
        }

        public bool CheckTicket(float priority01)
        {
            return FindTicket(priority01) != null;
        }

        TicketImpl FindTicket(float priority)
        {
            // Priority shortens only the global cooldown. With a 0.5 s cooldown and priority 0.6,
            // the wait after the last acquisition is 0.2 s, and priority 1 skips it; the
            // per-ticket cooldown is not scaled.
            priority = Mathf.Clamp01(priority);

            // Global cooldown
            if (Time.time < (_lastTicketAcquiredTimeStamp + _globalCooldown * (1f - priority)))
            {
                return null;
            }

            // Local cooldown
            var edgeTime = Time.time - _ticketCooldown;
            // Returns the first qualifying ticket in list order; returned tickets are appended at
            // the end, so tickets that are still unused are tried before them.
            return _freeTickets.Find(t => (t.returnTimeStamp < edgeTime));
        }

        void OnReturnTicket(TicketImpl returnedTicket)
        {
            // The checked condition is that the returned ticket is not already in the free list.
            Assertion.Check(!_freeTickets.Contains(returnedTicket), "attempting to return free ticket");

            _freeTickets.Add(returnedTicket);
        }

        Texture2D _texFree = null;
        Texture2D _texBusy = null;
        Texture2D _texBack = null;
        Texture2D _texFront = null;
        GUISkin _mySkin = null;
        public void DebugOnGUI(Rect screenRect)
        {
            // The skin copy and the 1x1 textures are created on the first call and reused;
            // DrawTexture stretches each one to the rectangle it is given.
            if (_mySkin == null)
            {
                _mySkin = UnityEngine.Object.Instantiate(UnityEngine.GUI.skin) as GUISkin;

                _texBack = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                _texBack.SetPixel(0, 0, new Color(0.9f, 0.9f, 0.9f, 0.9f));
                _texBack.Apply();

                _texFree = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                _texFree.SetPixel(0, 0, new Color(0.2f, 0.5f, 0.2f, 0.7f));
                _texFree.Apply();

                _texBusy = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                _texBusy.SetPixel(0, 0, new Color(0.5f, 0.2f, 0.2f, 0.7f));
                _texBusy.Apply();

                _texFront = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                _texFront.SetPixel(0, 0, new Color(0.5f, 0.2f, 0.2f, 0.3f));
                _texFront.Apply();
            }

            var tmp = UnityEngine.GUI.skin;
            UnityEngine.GUI.skin = _mySkin;

            var width = screenRect.width / _totalTicketsCount;
            var cellRect = screenRect;

            for (int i = 0; i < _totalTicketsCount; ++i)
            {
                // background rect
                var brect = cellRect;
                brect.x += width * i + 1;
                brect.y += 1;
                brect.width = width - 2;
                brect.height -= 2;
                UnityEngine.GUI.DrawTexture(brect, _texBack);

                // border
                brect.x += 1;
                brect.width -= 2;
                brect.y += 1;
                brect.height -= 2;

                // Looked up by number because the free list is shuffled; a ticket missing from it
                // is out and is drawn busy.
                var foundTicket = _freeTickets.Find(t => (t.number == i));

                if (foundTicket != null)
                {
                    UnityEngine.GUI.DrawTexture(brect, _texFree);

                    var cd = 0f;

                    // cool down
                    if (_ticketCooldown > float.Epsilon)
                    {
                        // Fraction of the cooldown elapsed since return. With a 1 s cooldown and a
                        // return 0.25 s ago, cd is 0.25 and the right 75% of the cell is overlaid
                        // busy.
                        cd = Mathf.Clamp01((Time.time - foundTicket.returnTimeStamp) / (_ticketCooldown));
                    }

                    if (cd > float.Epsilon)
                    {
                        brect.x += brect.width * cd;
                        brect.width *= (1 - cd);

                        UnityEngine.GUI.DrawTexture(brect, _texBusy);
                    }
                }
                else
                {
                    UnityEngine.GUI.DrawTexture(brect, _texBusy);
                }
            }

            // global cooldown
            var gcd = 0f;
            if (_globalCooldown > float.Epsilon)
            {
                // The same shrinking overlay, across the whole row, shows how much of the global
                // cooldown remains.
                gcd = Mathf.Clamp01((Time.time - _lastTicketAcquiredTimeStamp) / (_globalCooldown));
            }

            if (gcd > float.Epsilon)
            {
                screenRect.x += screenRect.width * gcd;
                screenRect.width *= (1 - gcd);

                UnityEngine.GUI.DrawTexture(screenRect, _texFront);
            }

            UnityEngine.GUI.skin = tmp;
        }
    }
}
