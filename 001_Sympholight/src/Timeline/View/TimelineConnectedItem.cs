/*
 * Models a timeline item that sits in a doubly linked chain with its neighbours and can be shifted
 * along a track, pushing or pulling those neighbours. Each pair of neighbours shares one
 * ItemConnection object, which the PrevItem and NextItem setters create and hand to the other
 * side. That object reports whether the two items are joined and how much gap lies between them.
 * MoveItemBy walks the chain recursively: it uses free gaps first, passes any remaining distance
 * to the neighbour, and shifts each item by what its neighbour actually managed.
 */
using System.Windows;

namespace Sympholight.Timeline.View
{
    public class TimelineConnectedItem : TimelineBaseItem
    {
        /// <summary>
        /// Registered under the CLR name Moveable with a default of true, so items can move unless
        /// this is set to false.
        /// </summary>
        public static readonly DependencyProperty MovableProperty = DependencyProperty.Register(nameof(Moveable), typeof(bool), typeof(TimelineConnectedItem),
                new PropertyMetadata(true));

        public TimelineConnectedItem()
        {
            // Both connections exist from construction, with the missing side null, so the
            // connection fields are never null.
            _prevConnection = new ItemConnection(null, this);
            _nextConnection = new ItemConnection(this, null);
        }

        public bool Moveable
        {
            get => (bool)GetValue(MovableProperty);
            set => SetValue(MovableProperty, value);
        }

        #region Gestion des connexions
        private ItemConnection _prevConnection;// connexion avec l'élément précédent
        private ItemConnection _nextConnection;// connexion avec l'élément suivant

        public TimelineConnectedItem PrevItem
        {
            get => _prevConnection.LeftItem;
            set
            {
                // The same ItemConnection instance is stored here and in the new neighbour's
                // _nextConnection, so both ends see one object. Assigning null always builds a
                // fresh one-sided connection, even when the link was already empty.
                if (_prevConnection.LeftItem != value || value == null)
                {
                    _prevConnection = new ItemConnection(value, this);
                    if(value != null)
                    {
                        value._nextConnection = _prevConnection;
                    }
                }
            }
        }

        public TimelineConnectedItem NextItem
        {
            get => _nextConnection.RightItem;
            set
            {
                if (_nextConnection.RightItem != value || value == null)
                {
                    _nextConnection = new ItemConnection(this, value);
                    if(value != null)
                    {
                        value._prevConnection = _nextConnection;
                    }
                }
            }
        }

        /// <summary>
        /// Retourne true si l'élément précédent est bien connecté
        /// </summary>
        public bool IsPrevItemConnected => _prevConnection.IsConnected();

        /// <summary>
        /// Retourne true si l'élément suivant est bien connecté
        /// </summary>
        public bool IsNextItemConnected => _nextConnection.IsConnected();
        #endregion

        #region Déplacement d'item

        /// <summary>
        /// Déplace le item en cours et tous les item à sa suite pour les séparer de une distance donnée
        /// </summary>
        /// <param name="dist">Distance de séparation</param>
        /// <returns>Retourne la distance qui a pu être appliqué s'il y a un border</returns>
        public virtual long MoveItemBy(long dist, long trackEnd)
        {
            // An immovable item refuses the move and returns 0, which also limits any neighbour
            // that was trying to push or pull it.
            if (!Moveable)
            {
                return 0;
            }

            long r;
            if (dist > 0)
            {
                //Vérifie qu'on ne sors pas de l'espace alloué à la séquence
                if (End + dist > trackEnd)
                {
                    dist = trackEnd - End;
                }
                if (IsNextItemConnected)
                {
                    r = _nextConnection.RightItem.MoveItemBy(dist, trackEnd);
                }
                else
                {
                    // The gap is used first. For example, with dist 30 and a space of 10, the item
                    // moves 10 freely and asks the next item for 20. If that item moves 20, r is
                    // 30; if it is immovable, r is 10.
                    long space = _nextConnection.GetSpace();
                    if (space >= dist)
                    {
                        r = dist;
                    }
                    else
                    {
                        long d = _nextConnection.RightItem.MoveItemBy(dist - space, trackEnd);
                        r = space + d;
                    }
                }

                Start += r;
            }
            else
            {
                dist = -dist;
                // Leftward moves are capped at Start, which keeps this item's Start from going
                // below zero.
                if (dist > Start)
                {
                    dist = Start;
                }
                if (IsPrevItemConnected)
                {
                    r = _prevConnection.LeftItem.MoveItemBy(-dist, trackEnd);
                }
                else
                {
                    long space = _prevConnection.GetSpace();
                    // A negative gap on the left ends the move at once with 0, and nothing shifts.
                    if (space < 0)
                    {
                        return 0;
                    }

                    if (space >= dist)
                    {
                        r = dist;
                    }
                    else
                    {
                        long d = _prevConnection.LeftItem.MoveItemBy(-(dist - space), trackEnd);
                        r = space + d;
                    }
                }
                Start -= r;
            }
            // r is the distance actually applied. Callers further along the chain add it to their
            // own gap to get their own shift.
            return r;
        }

        /// <summary>
        /// Neighbours are read before the links are cleared, then previous and next are joined
        /// directly. If there was no previous item, next's back link is reset instead. Always
        /// returns true.
        /// </summary>
        public virtual bool Delete()
        {
            TimelineConnectedItem previous = PrevItem;
            TimelineConnectedItem next = NextItem;

            NextItem = null;
            PrevItem = null;

            if(previous != null)
            {
                previous.NextItem = next;
            }
            else if(next != null)
            {
                next.PrevItem = null;
            }
            return true;
        }

        #endregion
    }
}
