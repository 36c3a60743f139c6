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
            Scribe.Helper.RegisterTaggedMethods(this, this.engine.ScriptVM);
        }

        [ScriptCommand("SpawnProjectile")]
        public void SpawnProjectile(int type, string ownerId, string id, float x, float y, float vx, float vy, float range, int damage)
        {
            this.Remote_SpawnProjectile(type, ownerId, id, x, y, vx, vy, range, damage);
            if (this.engine.CurrentLobby.IsHost)
            {
                ScriptPacket packet = new ScriptPacket
                {
                    ScriptText = string.Format("Remote_SpawnProjectile {0} '{1}' '{2}' {3} {4} {5} {6} {7} {8}", new object[] { type, ownerId, id, x, y, vx, vy, range, damage })
                };
                ((LocalLobby)this.engine.CurrentLobby).NetServer.Broadcast(packet, DeliveryMethod.Sequenced, new string[0]);
            }
            else
            {
                ScriptPacket packet2 = new ScriptPacket
                {
                    ScriptText = string.Format("Remote_SpawnProjectile {0} '{1}' '{2}' {3} {4} {5} {6} {7} {8}", new object[] { type, ownerId, id, x, y, vx, vy, range, damage })
                };
                ((RemoteLobby)this.engine.CurrentLobby).NetClient.SendPacket(packet2, DeliveryMethod.Sequenced);
            }
        }

        [ScriptCommand("Remote_SpawnProjectile")]
        public void Remote_SpawnProjectile(int type, string ownerId, string id, float x, float y, float vx, float vy, float range, int damage)
        {
            LobbyClient clientById = this.engine.CurrentLobby.GetClientById(ownerId);
            if ((clientById != null) && clientById.IsDead)
            {
                return;
            }
            Entity entity = this.engine.CurrentLobby.Map.Entities.Find(e => e.Id == ownerId);
            if (entity == null)
            {
                return;
            }
            switch (DirectionHelper.FromXY(vx, vy))
            {
                case Direction.North:
                    {
                        Entity entity2 = new Entity(id);
                        entity2.Position = new Vector3(x, y, 0f);
                        entity2.Components.Add(new ProjectileComponent(entity, new Vector2(vx, vy), range, damage));
                        entity2.Components.Add(new SpriteComponent(this.engine.Content.Load<Texture2D>("Textures/projectiles"), new Rectangle?(new Rectangle(0x10, 0, 5, 0x10)), Color.White));
                        entity2.Components.Add(new CollisionComponent(new Rectangle(0, 0, 2, 0x10)));
                        this.engine.CurrentLobby.Map.Entities.Add(entity2);
                        return;
                    }
                case Direction.South:
                    {
                        Entity entity3 = new Entity(id);
                        entity3.Position = new Vector3(x, y, 0f);
                        entity3.Components.Add(new ProjectileComponent(entity, new Vector2(vx, vy), range, damage));
                        entity3.Components.Add(new SpriteComponent(this.engine.Content.Load<Texture2D>("Textures/projectiles"), new Rectangle?(new Rectangle(0x15, 0, 5, 0x10)), Color.White));
                        entity3.Components.Add(new CollisionComponent(new Rectangle(0, 0, 2, 0x10)));
                        this.engine.CurrentLobby.Map.Entities.Add(entity3);
                        return;
                    }
                case Direction.West:
                    {
                        Entity entity4 = new Entity(id);
                        entity4.Position = new Vector3(x, y, 0f);
                        entity4.Components.Add(new ProjectileComponent(entity, new Vector2(vx, vy), range, damage));
                        entity4.Components.Add(new SpriteComponent(this.engine.Content.Load<Texture2D>("Textures/projectiles"), new Rectangle?(new Rectangle(0, 5, 0x10, 5)), Color.White));
                        entity4.Components.Add(new CollisionComponent(new Rectangle(0, 0, 0x10, 2)));
                        this.engine.CurrentLobby.Map.Entities.Add(entity4);
                        return;
                    }
                default:
                    {
                        Entity entity5 = new Entity(id);
                        entity5.Position = new Vector3(x, y, 0f);
                        entity5.Components.Add(new ProjectileComponent(entity, new Vector2(vx, vy), range, damage));
                        entity5.Components.Add(new SpriteComponent(this.engine.Content.Load<Texture2D>("Textures/projectiles"), new Rectangle?(new Rectangle(0, 0, 0x10, 5)), Color.White));
                        entity5.Components.Add(new CollisionComponent(new Rectangle(0, 0, 0x10, 2)));
                        this.engine.CurrentLobby.Map.Entities.Add(entity5);
                        return;
                    }
            }
        }

        [ScriptCommand("SpawnProjectileFromEntity")]
        public void SpawnProjectileFromEntity(int type, string ownerId, string id, float speed, float range, int damage)
        {
            Entity entity = this.engine.CurrentLobby.Map.Entities.Find(e => e.Id == ownerId);
            if (entity != null)
            {
                AvatarComponent component = entity.GetComponent<AvatarComponent>();
                Tuple<float, float> tuple = DirectionHelper.ToVector(component.Facing, 1f);
                Vector2 vector = new Vector2(tuple.Item1, tuple.Item2);
                if (component.Facing == Direction.East)
                {
                    this.SpawnProjectile(type, ownerId, id, ((entity.X - component.Offset.X) + component.AnimationController.CurrentFrame.TextureRegion.Width) + 8f, (entity.Y - component.Offset.Y) + (component.AnimationController.CurrentFrame.TextureRegion.Height / 2) + 1f, vector.X * speed, vector.Y * speed, range, damage);
                }
                else if (component.Facing == Direction.West)
                {
                    this.SpawnProjectile(type, ownerId, id, ((entity.X - component.Offset.X) - 8f), (entity.Y - component.Offset.Y) + (component.AnimationController.CurrentFrame.TextureRegion.Height / 2) + 1f, vector.X * speed, vector.Y * speed, range, damage);
                }
                else if (component.Facing == Direction.North)
                {
                    this.SpawnProjectile(type, ownerId, id, entity.X, ((entity.Y - component.Offset.Y) - 8f), vector.X * speed, vector.Y * speed, range, damage);
                }
                else
                {
                    this.SpawnProjectile(type, ownerId, id, entity.X, entity.Y + 8f, vector.X * speed, vector.Y * speed, range, damage);
                }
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
                ScriptPacket packet2 = new ScriptPacket
                {
                    ScriptText = string.Format("Remote_PerformMeleeAttack '{0}'", attackerId)
                };
                ((RemoteLobby)this.engine.CurrentLobby).NetClient.SendPacket(packet2, DeliveryMethod.ReliableSequenced);
            }
            SoundEffect effect = this.engine.AudioManager.LoadSoundEffect("Sounds/sword-swing", 1f, 1f);
            effect.Play();
        }

        [ScriptCommand("Remote_PerformMeleeAttack")]
        public void Remote_PerformMeleeAttack(string attackerId)
        {
            LobbyClient clientById = this.engine.CurrentLobby.GetClientById(attackerId);
            if ((clientById == null) || !clientById.IsDead)
            {
                Entity attacker = this.engine.CurrentLobby.Map.Entities.Find(entity => entity.Id == attackerId);
                if (attacker == null)
                {
                    return;
                }
                AvatarComponent component = attacker.GetComponent<AvatarComponent>();
                foreach (Entity entity2 in this.engine.CurrentLobby.Map.Entities)
                {
                    if ((entity2 != null) && !entity2.NeedsToBeDeleted && !(entity2.Id == attacker.Id))
                    {
                        AvatarComponent avatar = entity2.GetComponent<AvatarComponent>();
                        if ((avatar != null) && avatar.IsDead)
                        {
                            continue;
                        }
                        GameTypeSetting settingByKey = this.engine.CurrentLobby.GameType.GetSettingByKey("invincible");
                        if ((settingByKey != null) && ((bool)settingByKey.CurrentValue))
                        {
                            break;
                        }
                        if (this.engine.CurrentLobby.AreTeamMembers(attacker.Id, entity2.Id))
                        {
                            GameTypeSetting setting2 = this.engine.CurrentLobby.GameType.GetSettingByKey("friendlyfire");
                            if ((setting2 != null) && !((bool)setting2.CurrentValue))
                            {
                                continue;
                            }
                        }
                        Vector3 vector = entity2.Position - attacker.Position;
                        if (vector.Length() <= 32f)
                        {
                            this.engine.CurrentLobby.DealDamage(attacker.Id, entity2.Id, FormulaHelper.CalculateDamage(attacker, entity2));
                            return;
                        }
                    }
                }
            }
        }
    }
}
