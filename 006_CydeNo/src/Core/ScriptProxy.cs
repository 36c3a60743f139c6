/*
 * Exposes projectile and melee actions to the engine's script VM and replays them on every peer in
 * the lobby. Each public action runs its Remote_ counterpart locally first, then sends the same
 * command as script text. The host broadcasts it to clients, and a client sends it to the server.
 * The Remote_ methods only change the local map and send nothing, so a received command is not
 * sent again from there. Projectile direction selects the sprite and collision shape, and a melee
 * attack damages at most one entity within 32 units.
 */
using SolnoLix.Core.Math;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pride;
using Scribe;
using CydeNo.Components;
using CydeNo.Packets;
using CydeNo.Utilities;
using Sloth;
using System;
using System.Xml.Linq;
using Yggdrasil.Components;
namespace CydeNo.Core
{
    public sealed class ScriptProxy
    {
        // Fields
        private GameEngine engine;

        // Methods
        public ScriptProxy(GameEngine gameEngine)
        {
            this.engine = gameEngine;
            // Registration reads engine.ScriptVM, so the engine must be assigned before this call.
            Scribe.Helper.RegisterTaggedMethods(this, this.engine.ScriptVM);
        }

        [ScriptCommand("SpawnProjectile")]
        public void SpawnProjectile(int type, string ownerId, string id, float x, float y, float vx, float vy, float range, int damage)
        {
            // Spawning locally first lets the sender see the projectile without waiting for a
            // network round trip.
            this.Remote_SpawnProjectile(type, ownerId, id, x, y, vx, vy, range, damage);
            // The casts assume CurrentLobby is a LocalLobby when IsHost is true and a RemoteLobby
            // otherwise; any other lobby type throws InvalidCastException.
            if (this.engine.CurrentLobby.IsHost)
            {
                // String arguments are wrapped in single quotes. For example, type 1, owner "p1",
                // id "a7", position (10.5, 20), velocity (0, -4), range 200 and damage 5 become:
                // Remote_SpawnProjectile 1 'p1' 'a7' 10.5 20 0 -4 200 5.
                ScriptPacket packet = new ScriptPacket
                {
                    ScriptText = string.Format("Remote_SpawnProjectile {0} '{1}' '{2}' {3} {4} {5} {6} {7} {8}", new object[] { type, ownerId, id, x, y, vx, vy, range, damage })
                };
                ((LocalLobby)this.engine.CurrentLobby).NetServer.Broadcast(packet, DeliveryMethod.Sequenced, new string[0]);
            }
            else
            {
                ScriptPacket packet = new ScriptPacket
                {
                    ScriptText = string.Format("Remote_SpawnProjectile {0} '{1}' '{2}' {3} {4} {5} {6} {7} {8}", new object[] { type, ownerId, id, x, y, vx, vy, range, damage })
                };
                ((RemoteLobby)this.engine.CurrentLobby).NetClient.SendPacket(packet, DeliveryMethod.Sequenced);
            }
        }

        [ScriptCommand("Remote_SpawnProjectile")]
        public void Remote_SpawnProjectile(int type, string ownerId, string id, float x, float y, float vx, float vy, float range, int damage)
        {
            // A dead owning client cancels the spawn. An owner with no lobby client, for which
            // GetClientById returned null, may still fire as long as its entity exists.
            LobbyClient owner = this.engine.CurrentLobby.GetClientById(ownerId);
            if ((owner != null) && owner.IsDead)
            {
                return;
            }
            // The projectile needs the shooter entity because it is passed to ProjectileComponent;
            // without that entity nothing is spawned.
            Entity shooter = this.engine.CurrentLobby.Map.Entities.Find(e => e.Id == ownerId);
            if (shooter == null)
            {
                return;
            }
            // The velocity decides the direction. North and South use 5x16 vertical sprite regions
            // at x 16 and 21 with a 2x16 collision box, while West and the default case use 16x5
            // horizontal regions with a 16x2 box.
            switch (DirectionHelper.FromXY(vx, vy))
            {
                case Direction.North:
                    {
                        Entity projectile = new Entity(id);
                        projectile.Position = new Vector3(x, y, 0f);
                        projectile.Components.Add(new ProjectileComponent(shooter, new Vector2(vx, vy), range, damage));
                        projectile.Components.Add(new SpriteComponent(this.engine.Content.Load<Texture2D>("Textures/projectiles"), new Rectangle?(new Rectangle(0x10, 0, 5, 0x10)), Color.White));
                        projectile.Components.Add(new CollisionComponent(new Rectangle(0, 0, 2, 0x10)));
                        this.engine.CurrentLobby.Map.Entities.Add(projectile);
                        return;
                    }
                case Direction.South:
                    {
                        Entity projectile = new Entity(id);
                        projectile.Position = new Vector3(x, y, 0f);
                        projectile.Components.Add(new ProjectileComponent(shooter, new Vector2(vx, vy), range, damage));
                        projectile.Components.Add(new SpriteComponent(this.engine.Content.Load<Texture2D>("Textures/projectiles"), new Rectangle?(new Rectangle(0x15, 0, 5, 0x10)), Color.White));
                        projectile.Components.Add(new CollisionComponent(new Rectangle(0, 0, 2, 0x10)));
                        this.engine.CurrentLobby.Map.Entities.Add(projectile);
                        return;
                    }
                case Direction.West:
                    {
                        Entity projectile = new Entity(id);
                        projectile.Position = new Vector3(x, y, 0f);
                        projectile.Components.Add(new ProjectileComponent(shooter, new Vector2(vx, vy), range, damage));
                        projectile.Components.Add(new SpriteComponent(this.engine.Content.Load<Texture2D>("Textures/projectiles"), new Rectangle?(new Rectangle(0, 5, 0x10, 5)), Color.White));
                        projectile.Components.Add(new CollisionComponent(new Rectangle(0, 0, 0x10, 2)));
                        this.engine.CurrentLobby.Map.Entities.Add(projectile);
                        return;
                    }
                // Covers East and any direction that FromXY returns other than North, South and
                // West.
                default:
                    {
                        Entity projectile = new Entity(id);
                        projectile.Position = new Vector3(x, y, 0f);
                        projectile.Components.Add(new ProjectileComponent(shooter, new Vector2(vx, vy), range, damage));
                        projectile.Components.Add(new SpriteComponent(this.engine.Content.Load<Texture2D>("Textures/projectiles"), new Rectangle?(new Rectangle(0, 0, 0x10, 5)), Color.White));
                        projectile.Components.Add(new CollisionComponent(new Rectangle(0, 0, 0x10, 2)));
                        this.engine.CurrentLobby.Map.Entities.Add(projectile);
                        return;
                    }
            }
        }

        [ScriptCommand("SpawnProjectileFromEntity")]
        public void SpawnProjectileFromEntity(int type, string ownerId, string id, float speed, float range, int damage)
        {
            // If no entity has ownerId, nothing is spawned and no sound plays. The owner is
            // expected to carry an AvatarComponent, because its facing, offset and current frame
            // size set the spawn point.
            Entity owner = this.engine.CurrentLobby.Map.Entities.Find(e => e.Id == ownerId);
            if (owner != null)
            {
                AvatarComponent avatar = owner.GetComponent<AvatarComponent>();
                // The facing vector is scaled by speed to give the velocity that SpawnProjectile
                // sends, so peers receive final coordinates and velocity rather than recomputing
                // them.
                Tuple<float, float> tuple = DirectionHelper.ToVector(avatar.Facing, 1f);
                Vector2 direction = new Vector2(tuple.Item1, tuple.Item2);
                if (avatar.Facing == Direction.East)
                {
                    // Facing east, the projectile starts 8 units past the sprite's right edge and
                    // near its vertical middle. For example, with owner.X 100, Offset.X 8 and a
                    // frame 16 wide, x = 100 - 8 + 16 + 8 = 116.
                    this.SpawnProjectile(type, ownerId, id, ((owner.X - avatar.Offset.X) + avatar.AnimationController.CurrentFrame.TextureRegion.Width) + 8f, (owner.Y - avatar.Offset.Y) + (avatar.AnimationController.CurrentFrame.TextureRegion.Height / 2) + 1f, direction.X * speed, direction.Y * speed, range, damage);
                }
                else if (avatar.Facing == Direction.West)
                {
                    // Facing west, the projectile starts 8 units left of the sprite's left edge,
                    // at the same height as the east case.
                    this.SpawnProjectile(type, ownerId, id, ((owner.X - avatar.Offset.X) - 8f), (owner.Y - avatar.Offset.Y) + (avatar.AnimationController.CurrentFrame.TextureRegion.Height / 2) + 1f, direction.X * speed, direction.Y * speed, range, damage);
                }
                else if (avatar.Facing == Direction.North)
                {
                    // Facing north keeps owner.X and starts 8 units above the sprite's top.
                    this.SpawnProjectile(type, ownerId, id, owner.X, ((owner.Y - avatar.Offset.Y) - 8f), direction.X * speed, direction.Y * speed, range, damage);
                }
                else
                {
                    // Any other facing, including south, starts 8 units below owner.Y with no
                    // offset adjustment.
                    this.SpawnProjectile(type, ownerId, id, owner.X, owner.Y + 8f, direction.X * speed, direction.Y * speed, range, damage);
                }
                // The crossbow sound plays only on the peer that ran this command, because only
                // the SpawnProjectile call is sent over the network.
                if (type == 1)
                {
                    SoundEffect effect = this.engine.AudioManager.LoadSoundEffect("Sounds/crossbow-shot", 1f, 1f);
                    effect.Play();
                }
            }
        }

        [ScriptCommand("PerformMeleeAttack")]
        public void PerformMeleeAttack(string attackerId)
        {
            // Same local-then-send pattern as SpawnProjectile. The host broadcasts with Sequenced
            // delivery, while a client sends with ReliableSequenced.
            this.Remote_PerformMeleeAttack(attackerId);
            if (this.engine.CurrentLobby.IsHost)
            {
                ScriptPacket packet = new ScriptPacket
                {
                    ScriptText = string.Format("Remote_PerformMeleeAttack '{0}'", attackerId)
                };
                ((LocalLobby)this.engine.CurrentLobby).NetServer.Broadcast(packet, DeliveryMethod.Sequenced, new string[0]);
            }
            else
            {
                ScriptPacket packet = new ScriptPacket
                {
                    ScriptText = string.Format("Remote_PerformMeleeAttack '{0}'", attackerId)
                };
                ((RemoteLobby)this.engine.CurrentLobby).NetClient.SendPacket(packet, DeliveryMethod.ReliableSequenced);
            }
            // The swing sound plays only on the sender; Remote_PerformMeleeAttack plays no sound
            // on receiving peers.
            SoundEffect effect = this.engine.AudioManager.LoadSoundEffect("Sounds/sword-swing", 1f, 1f);
            effect.Play();
        }

        [ScriptCommand("Remote_PerformMeleeAttack")]
        public void Remote_PerformMeleeAttack(string attackerId)
        {
            // The attack goes ahead when the attacker is not a lobby client or is a living one.
            LobbyClient attackingClient = this.engine.CurrentLobby.GetClientById(attackerId);
            if ((attackingClient == null) || !attackingClient.IsDead)
            {
                Entity attacker = this.engine.CurrentLobby.Map.Entities.Find(entity => entity.Id == attackerId);
                if (attacker == null)
                {
                    return;
                }
                // Targets are checked in list order. The attacker itself, entities marked for
                // deletion and dead avatars are skipped.
                foreach (Entity target in this.engine.CurrentLobby.Map.Entities)
                {
                    if ((target != null) && !target.NeedsToBeDeleted && !(target.Id == attacker.Id))
                    {
                        AvatarComponent avatar = target.GetComponent<AvatarComponent>();
                        if ((avatar != null) && avatar.IsDead)
                        {
                            continue;
                        }
                        // The setting is looked up for each eligible target. When "invincible" is
                        // true, break ends the whole scan, so nobody takes damage. CurrentValue
                        // must be a bool or the cast throws.
                        GameTypeSetting invincible = this.engine.CurrentLobby.GameType.GetSettingByKey("invincible");
                        if ((invincible != null) && ((bool)invincible.CurrentValue))
                        {
                            break;
                        }
                        // Team members are spared only when a "friendlyfire" setting exists and is
                        // false; without the setting, teammates can be hit.
                        if (this.engine.CurrentLobby.AreTeamMembers(attacker.Id, target.Id))
                        {
                            GameTypeSetting friendlyFire = this.engine.CurrentLobby.GameType.GetSettingByKey("friendlyfire");
                            if ((friendlyFire != null) && !((bool)friendlyFire.CurrentValue))
                            {
                                continue;
                            }
                        }
                        Vector3 offset = target.Position - attacker.Position;
                        // Distance is the full 3D length of the offset. For example, a target
                        // offset by (20, 24, 0) is about 31.2 away, which is within 32, so it is
                        // hit.
                        if (offset.Length() <= 32f)
                        {
                            // Returning after the first hit means only the first in-range target
                            // in list order takes damage.
                            this.engine.CurrentLobby.DealDamage(attacker.Id, target.Id, FormulaHelper.CalculateDamage(attacker, target));
                            return;
                        }
                    }
                }
            }
        }
    }
}
