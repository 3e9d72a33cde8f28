namespace RatMaze.Engine
{
    /// <summary>
    /// Aquarium floor: open water with deterministic aquatic panels in cell-scale tiles.
    /// World-space lookup — no division by viewport size, retro-1080p invariant.
    /// </summary>
    public class AquariumFloorSurface : ISurface
    {
        public string Name => "AquariumFloor";

        private static readonly (Double Cos, Double Sin)[] RotTable =
            Enumerable.Range(0, 16).Select(i =>
            {
                var a = i * Math.PI / 8.0;
                return (Math.Cos(a), Math.Sin(a));
            }).ToArray();

        private enum CreatureType
        {
            Starfish, Clownfish, TropicalFish, Turtle, Coral, Anemone, Jellyfish, Urchin, Octopus, Stingray, Crab,
            Pufferfish, Lobster, MantaRay, Eel
        }

        public (Byte R, Byte G, Byte B) GetColorWorld(Double wx, Double wy)
        {
            const Double tileSize = 1.04;
            const Double reach    = 0.45;

            var bi = (Int32)Math.Floor(wx / tileSize);
            var bj = (Int32)Math.Floor(wy / tileSize);

            // Checks the 3x3 block of tiles around the point, because a creature centre can sit
            // anywhere in its tile and reach 0.45 across a border into a neighbour. Tiles are 1.04
            // wide, so one ring of neighbours covers that reach.
            for (var di = -1; di <= 1; di++)
            for (var dj = -1; dj <= 1; dj++)
            {
                // di is added to the row index and dj to the column index. Both loops cover -1..1,
                // so all nine tiles are still visited, only in a different order.
                var ci = bi + dj;
                var cj = bj + di;
                // Each tile gets a seed that depends only on its integer indices, so every pixel
                // sees the same creature layout and the result does not depend on viewport or
                // sample order.
                var h  = Hash(Hash(ci * 1619 + cj * 31337 + 77777) + 8191);

                // The low 8 bits set the centre offset within the tile, from 0 to 255/256 of a
                // tile. For example, h & 0xFF = 128 puts the centre at ci + 0.5 tiles, which is
                // 0.52 world units past the tile edge.
                var camX = (ci + (h & 0xFF) / 256.0) * tileSize;
                var camY = (cj + ((Hash(h + 3571)) & 0xFF) / 256.0) * tileSize;

                var dx = wx - camX;
                var dy = wy - camY;
                // A creature more than 0.45 from the point is skipped before any shape test.
                // Shapes that reach beyond 0.45 from their centre, such as the jellyfish tendrils
                // out to 0.45 or the stingray tail, are clipped at this circle.
                if (dx * dx + dy * dy > reach * reach) continue;

                // Derive type and rotation from independent hash layers — uncorrelated.
                var hType   = Hash(Hash(h + 3571) + 4567);
                // Hash never returns a negative value, so the modulo gives 0..14, and every value
                // maps to one of the 15 enum members. Adding a member means changing this 15 as
                // well.
                var type    = (CreatureType)(hType % 15);
                var hRot    = Hash(hType + 2017);
                // The low 4 bits pick one of 16 rotations in steps of pi/8. For example, index 4
                // gives 90 degrees.
                var (cos, sin) = RotTable[hRot & 15];
                // Rotates the offset into the creature's own frame, so each shape can be drawn
                // along fixed axes with +X as the front.
                var ldx     =  cos * dx + sin * dy;
                var ldy     = -sin * dx + cos * dy;

                // Every creature is drawn with the same radius. Variants picked by Hash(r * 10000)
                // therefore come out the same for all creatures of one type.
                var radius  = 0.3;
                var res     = type switch
                {
                    CreatureType.Starfish    => StarfishColor(ldx, ldy, radius),
                    CreatureType.Clownfish   => ClownfishColor(ldx, ldy, radius),
                    CreatureType.TropicalFish => TropicalFishColor(ldx, ldy, radius),
                    CreatureType.Turtle      => TurtleColor(ldx, ldy, radius),
                    CreatureType.Coral       => CoralColor(ldx, ldy, radius),
                    CreatureType.Anemone     => AnemoneColor(ldx, ldy, radius),
                    CreatureType.Jellyfish   => JellyfishColor(ldx, ldy, radius),
                    CreatureType.Urchin      => UrchinColor(ldx, ldy, radius),
                    CreatureType.Octopus     => OctopusColor(ldx, ldy, radius),
                    CreatureType.Stingray    => StingrayColor(ldx, ldy, radius),
                    CreatureType.Crab        => CrabColor(ldx, ldy, radius),
                    CreatureType.Pufferfish  => PufferfishColor(ldx, ldy, radius),
                    CreatureType.Lobster     => LobsterColor(ldx, ldy, radius),
                    CreatureType.MantaRay    => MantaRayColor(ldx, ldy, radius),
                    CreatureType.Eel         => EelColor(ldx, ldy, radius),
                    _                        => (-1, -1, -1)
                };
                // The first creature that covers the point wins, in loop order. Where creatures
                // overlap, the earlier tile in the loop is drawn on top.
                if (res.Item1 >= 0) return ((Byte)res.Item1, (Byte)res.Item2, (Byte)res.Item3);
            }

            // Open water background
            return ((Byte)22, (Byte)46, (Byte)147);
        }

        public (Byte R, Byte G, Byte B) GetColor(Double u, Double v) => GetColorWorld(u, v);

        // --- Per-creature rasterism in local (ldx, ldy) coords centered on the creature ---

        // Returns (-1,-1,-1) for "not drawn".
        // r = creature radius.

        static (Int32, Int32, Int32) StarfishColor(Double dx, Double dy, Double r)
        {
            // 5-pointed star: spine angle controls whether each direction is extended.
            var dist    = Math.Sqrt(dx * dx + dy * dy);
            if (dist > r) return (-1, -1, -1);

            var angle   = Math.Atan2(dy, dx);
            var innerR  = r * 0.35;
            // The outline runs from 0.35r in the troughs to r on the arms. cos(5*angle) peaks five
            // times per turn, giving five arms. Max(0, ...) holds the outline at innerR between
            // arms.
            var spine   = innerR + (r - innerR) * Math.Max(0, Math.Cos(angle * 5));
            if (dist > spine) return (-1, -1, -1);

            // Choose one of 3 color variants by hash of size — deterministic.
            var v       = Hash((Int32)(r * 10000)) % 3;
            var rb      = v == 0 ? 230 : v == 1 ? 210 : 245;
            var gb      = v == 0 ? 50  : v == 1 ? 40  : 95;
            var bb      = v == 0 ? 30  : v == 1 ? 40  : 20;
            // Slight lighter center to show star lobes.
            var bright  = 1.0 - (dist / spine) * 0.3;
            // Adding 500 before the cast keeps the cell index positive for |d| < 2, so truncation
            // does not fold cells around zero. The noise is in -11..10.
            var noise   = Hash((Int32)(dx * 250 + 500) * 11 + (Int32)(dy * 250 + 500) * 7) % 22 - 11;
            return ((Int32)Math.Clamp((rb + noise) * bright, 0, 255),
                    (Int32)Math.Clamp((gb + noise / 3) * bright, 0, 255),
                    (Int32)Math.Clamp(bb * bright, 0, 255));
        }

        static (Int32, Int32, Int32) ClownfishColor(Double dx, Double dy, Double r)
        {
            // Body: ellipse stretched horizontally (r * 1.2 wide, r * 0.45 tall)
            var rx = r * 1.2;
            var ry = r * 0.45;
            var nx = dx / rx;
            var ny = dy / ry;

            // Tail fin shape: thin triangle to the left, widening away from the body.
            if (nx < -1.0 && nx > -1.7 && Math.Abs(ny) < 0.8 * (-1.0 - nx))
                return (220, 85, 15); // tail fin

            if (nx * nx + ny * ny > 1.0) return (-1, -1, -1);

            // Dark stripe band running horizontally along the middle of the body.
            if (Math.Abs(ny) < 0.11 && Math.Abs(nx) < 0.68)
                return (155, 50, 10); // dark stripe

            // Eye: small round dark dot near the front of the body.
            var ex = dx - rx * 0.65;
            var ey = dy;
            if (ex * ex + ey * ey < (r * 0.13) * (r * 0.13))
                return (8, 8, 8);

            // Three-band clownfish white stripes — compute in body-normalized space.
            var bx = (nx + 1.0) / 2.0; // 0 = tail end, 1 = head end
            if ((bx > 0.28 && bx < 0.42) || (bx > 0.62 && bx < 0.76))
                return (245, 245, 245);
            // These are thin black edges that frame each white band.
            if ((bx > 0.22 && bx < 0.28) || (bx > 0.42 && bx < 0.48) ||
                (bx > 0.56 && bx < 0.62) || (bx > 0.76 && bx < 0.82))
                return (12, 12, 12);

            return ((Int32)(235 * (1.0 - 0.18 * Math.Abs(ny))), (Int32)(88 * (1.0 - 0.18 * Math.Abs(ny))), (Int32)(15 * (1.0 - 0.18 * Math.Abs(ny))));
        }

        static (Int32, Int32, Int32) TropicalFishColor(Double dx, Double dy, Double r)
        {
            var rx  = r * 0.95;
            var ry  = r * 0.65;
            var nx  = dx / rx;
            var ny  = dy / ry;

            // Tail fin
            if (nx < -1.0 && nx > -1.5 && Math.Abs(ny) < 0.6 * (-1.0 - nx))
                return (20, 100, 210);

            if (nx * nx + ny * ny > 1.0) return (-1, -1, -1);

            // Eye
            var ex = dx - rx * 0.68;
            if (ex * ex + dy * dy < (r * 0.1) * (r * 0.1))
                return (5, 5, 5);

            // Central yellow horizontal stripe
            var stripe = Math.Abs(ny) < 0.28;
            if (stripe)
                return (255, 225, 20);

            var bright = 1.0 - 0.15 * Math.Abs(ny);
            return ((Int32)(22 * bright), (Int32)(95 * bright), (Int32)(215 * bright));
        }

        static (Int32, Int32, Int32) TurtleColor(Double dx, Double dy, Double r)
        {
            // Body: wide ellipse
            var rx = r * 0.78;
            var ry = r * 0.58;
            var nx = dx / rx;
            var ny = dy / ry;

            // Legs: four ellipses at corners of the body
            var legCenters = new[] { (Cx: rx * 0.6, Cy: ry * 0.9), (Cx: rx * 0.6, Cy: -ry * 0.9),
                                     (Cx: -rx * 0.7, Cy: ry * 0.85), (Cx: -rx * 0.7, Cy: -ry * 0.85) };
            // The shell is tested before the legs and head, so those only show where they stick
            // out past the shell.
            if (nx * nx + ny * ny < 1.0)
            {
                // Shell pattern: alternating oval hexes
                var hexGrid  = Math.Sin(dx * 11) * Math.Sin(dy * 11) > -0.15 && Math.Sin(dx * 5.5 + dy * 9.5) > -0.15;
                var r2       = Math.Sqrt(nx * nx + ny * ny);
                var bright   = 0.75 + 0.25 * (1.0 - r2);
                return hexGrid
                    ? ((Int32)(78  * bright), (Int32)(148 * bright), (Int32)(62  * bright))
                    : ((Int32)(52  * bright), (Int32)(108 * bright), (Int32)(42  * bright));
            }
            foreach (var (lcx, lcy) in legCenters)
            {
                var lrx = r * 0.32;
                var lry = r * 0.22;
                var lx = dx - lcx;
                var ly = dy - lcy;
                if (lx * lx / (lrx * lrx) + ly * ly / (lry * lry) < 1.0)
                    return (60, 120, 50);
            }
            // Head: small circle on the right
            var head = dx - rx * 0.88;
            if (head * head + dy * dy < (r * 0.21) * (r * 0.21))
                return (65, 128, 55);

            return (-1, -1, -1);
        }

        static (Int32, Int32, Int32) CoralColor(Double dx, Double dy, Double r)
        {
            // Branching coral: center trunk + 6 branches radiating outward (like a 7-branch star)
            var branches = new[]
            {
                (Cx: 0.0,  Cy: 0.0,  R: r * 0.38),
                (Cx: -r * 0.4, Cy: -r * 0.4, R: r * 0.30),
                (Cx: r * 0.4,  Cy: -r * 0.3, R: r * 0.28),
                (Cx: -r * 0.5, Cy: r * 0.3,  R: r * 0.27),
                (Cx: r * 0.45, Cy: r * 0.35, R: r * 0.26),
                (Cx: 0.0, Cy: -r * 0.6, R: r * 0.22),
                (Cx: 0.0, Cy: r * 0.6,  R: r * 0.22)
            };

            // Color variant determined by hash of size
            var colorVariant = Hash((Int32)(r * 10000)) % 2 == 0;
            var rb = colorVariant ? 218 : 238;
            var gb = colorVariant ? 72  : 132;
            var bb = colorVariant ? 108 : 28;

            foreach (var (cx, cy, sr) in branches)
            {
                var lx   = dx - cx;
                var ly   = dy - cy;
                var dist = Math.Sqrt(lx * lx + ly * ly);
                // Circles are tested in array order, so the first one that contains the point sets
                // the shading. The trunk comes first and sits on top where circles overlap.
                if (dist < sr)
                {
                    var bright = 0.8 + 0.2 * (1.0 - dist / sr);
                    return ((Int32)(rb * bright), (Int32)(gb * bright), (Int32)(bb * bright));
                }
            }
            return (-1, -1, -1);
        }

        static (Int32, Int32, Int32) AnemoneColor(Double dx, Double dy, Double r)
        {
            var dist    = Math.Sqrt(dx * dx + dy * dy);
            var angle   = Math.Atan2(dy, dx);
            if (dist < r * 0.28) return (255, 220, 180); // whitish disk
            if (dist > r)        return (-1, -1, -1);

            // 12 tentacle wedges.
            var wedge   = ((angle / (2 * Math.PI) * 12) % 1.0 + 1.0) % 1.0;
            // Tentacles taper from a phase width of 0.18 at the disk to 0.12 at the rim.
            var tHalf   = (0.18 - 0.06 * (dist / r));
            if (Math.Min(wedge, 1 - wedge) * 2 < tHalf)
            {
                // All three channels depend on the same hash parity, so there are only two colour
                // variants.
                var red = Hash((Int32)(r * 10000)) % 2 != 0 ? 238 : 182;
                var v = Hash((Int32)(r * 10000)) % 2 != 0 ? 100 : 50;
                var blue = Hash((Int32)(r * 10000)) % 2 == 0 ? 192 : 50;
                var bright = 1.0 - 0.35 * (dist / r);
                return ((Int32)(red * bright), (Int32)(v * bright), (Int32)(blue * bright));
            }
            return (-1, -1, -1);
        }

        static double SmoothNoise(double x, double y)
        {
            int xi = (int)Math.Floor(x), yi = (int)Math.Floor(y);
            double xf = x - xi, yf = y - yi;
            // The smoothstep weights 3t^2 - 2t^3 give a zero slope at cell edges, so the bilinear
            // blend of the four corner values has no visible creases.
            double u = xf*xf*(3-2*xf), v = yf*yf*(3-2*yf);
            double n00 = (Hash(xi*1619 + yi*31337) & 255) / 255.0;
            double n10 = (Hash((xi+1)*1619 + yi*31337) & 255) / 255.0;
            double n01 = (Hash(xi*1619 + (yi+1)*31337) & 255) / 255.0;
            double n11 = (Hash((xi+1)*1619 + (yi+1)*31337) & 255) / 255.0;
            return n00 + u*(n10-n00) + v*(n01-n00) + u*v*(n00-n10-n01+n11);
        }

        static (Int32, Int32, Int32) JellyfishColor(Double dx, Double dy, Double r)
        {
            // Jellyfish: translucent dome with tendrils around it
            var dist = Math.Sqrt(dx*dx + dy*dy);
            var angle = Math.Atan2(dy, dx);

            // Dome: zone 1 — inner disk, semi-transparent with center glow
            if (dist < r)
            {
                var normDist = dist / r;
                // Fade out toward the dome edge
                var edgeFalloff = 1.0 - normDist * normDist;
                return (Math.Clamp((Int32)((88 + 62 * normDist) * edgeFalloff * 0.85 + 15), 0, 255),
                        Math.Clamp((Int32)((140 + 30 * (1.0 - normDist)) * edgeFalloff * 0.85 + 10), 0, 255),
                        Math.Clamp((Int32)((220 + 35 * (1.0 - normDist)) * edgeFalloff), 0, 255));
            }

            // Tendrils: zone 2 — radial strips around the dome, fading outward
            if (dist > r * 1.5) return (-1, -1, -1);
            var tendrilPattern = ((angle / (2 * Math.PI) * 8) % 1.0 + 1.0) % 1.0; // 8 tendrils
            var wavyX = Math.Min(tendrilPattern, 1.0 - tendrilPattern) * 2;
            // The fade goes from 1 at the dome edge to 0 at 1.5r, so tendrils dim to black at
            // their tips.
            var fadeOut = 1.0 - (dist - r) / (r * 0.5);
            if (wavyX < 0.13)
            {
                return ((Int32)(160 * fadeOut),
                        (Int32)(200 * fadeOut),
                        (Int32)(255 * fadeOut));
            }
            return (-1, -1, -1);
        }

        static (Int32, Int32, Int32) UrchinColor(Double dx, Double dy, Double r)
        {
            // Sea urchin: dark purple center with many spikes radiating out
            var dist = Math.Sqrt(dx*dx + dy*dy);
            var angle = Math.Atan2(dy, dx);

            // Center: dark purple sphere
            if (dist < r * 0.52)
            {
                var bright = 1.0 - 0.3 * (dist / (r * 0.52));
                return ((Int32)(55 * bright), (Int32)(20 * bright), (Int32)(72 * bright));
            }

            // Spikes: 18 alternating spike radii around the center
            if (dist > r) return (-1, -1, -1);
            // There are 18 spikes. A spike is hit where the folded phase is within 0.15 of the
            // centre line.
            var spikePhase = ((angle / (2 * Math.PI) * 18) % 1.0 + 1.0) % 1.0;
            var spikeWidth = 0.15;
            var wedgeDist = Math.Min(spikePhase, 1.0 - spikePhase) * 2;

            if (wedgeDist < spikeWidth)
                return (65, 25, 85); // spike coloring  — light purple

            return (-1, -1, -1);
        }

        static (Int32, Int32, Int32) OctopusColor(Double dx, Double dy, Double r)
        {
            // Octopus: round body (zone 1) + 8 radiating tentacles (zone 2) around it
            var dist = Math.Sqrt(dx * dx + dy * dy);
            var bodyR = r * 0.38;

            // Body: small circle with eyes
            if (dist < bodyR)
            {
                // Eyes: two dark circles on upper half
                var eyeR = r * 0.08 * r * 0.08;
                var eye1 = (dx - bodyR * 0.4) * (dx - bodyR * 0.4) + (dy - bodyR * 0.28) * (dy - bodyR * 0.28);
                var eye2 = (dx - bodyR * 0.4) * (dx - bodyR * 0.4) + (dy + bodyR * 0.28) * (dy + bodyR * 0.28);
                if (eye1 < eyeR || eye2 < eyeR) return (8, 6, 10);

                var bright = 0.8 + 0.2 * (1.0 - dist / bodyR);
                return ((Int32)(185 * bright), (Int32)(75 * bright), (Int32)(125 * bright));
            }

            // Tentacles: 8 wedges, wide near body and tapering toward edge
            if (dist > r) return (-1, -1, -1);
            var tAngle = ((Math.Atan2(dy, dx) / (2 * Math.PI) * 8 % 1) + 1) % 1; // 8 tentacles
            var wedgeDist = Math.Min(tAngle, 1 - tAngle) * 2;
            // t is 0 at the body edge and 1 at r. The half-width narrows from 0.18 to 0.08 over
            // that span.
            var t = (dist - bodyR) / (r - bodyR);
            var halfWidth = 0.18 - 0.1 * t; // wider at base, narrower at tip
            if (wedgeDist < halfWidth)
            {
                var bright = 0.7 + 0.3 * (1.0 - t); // bright at base, darker at tip
                return ((Int32)(165 * bright), (Int32)(58 * bright), (Int32)(108 * bright));
            }
            return (-1, -1, -1); // outside
        }

        static (Int32, Int32, Int32) StingrayColor(Double dx, Double dy, Double r)
        {
            // Stingray: flattened diamond/ellipse disk with tail spine
            var rx = r * 0.55;
            var ry = r * 0.9;

            // Tail spine: thin strip extending from the -X side
            if (dx < -rx && dx > -rx - r * 1.4 && Math.Abs(dy) < r * 0.06)
                return (42, 38, 28);

            // Body ellipse: wide vertically, narrow horizontally (diamond flattened in X)
            var norm = Math.Pow(Math.Abs(dx / rx), 1.3) + Math.Pow(Math.Abs(dy / ry), 0.82);
            if (norm >= 1.0) return (-1, -1, -1);

            // Eyes: two circles at front (+X) sides
            var eyeOffX = rx * 0.55;
            var eyeOffY = r * 0.24;
            var eyeR2 = r * 0.055 * (r * 0.055);
            if ((dx - eyeOffX) * (dx - eyeOffX) + (dy - eyeOffY) * (dy - eyeOffY) < eyeR2) return (8, 8, 8);
            if ((dx - eyeOffX) * (dx - eyeOffX) + (dy + eyeOffY) * (dy + eyeOffY) < eyeR2) return (8, 8, 8);

            // Side fold stripe: subtle shadow band along the X axis
            if (Math.Abs(dy) < r * 0.045 && dx / rx > -0.55)
            {
                var stripBright = 0.85 - 0.1 * Math.Abs(dx / rx);
                return ((Int32)(80 * stripBright), (Int32)(72 * stripBright), (Int32)(55 * stripBright));
            }

            var bright = 0.72 + 0.28 * (1.0 - norm);
            return ((Int32)(115 * bright), (Int32)(102 * bright), (Int32)(80 * bright));
        }

        static (Int32, Int32, Int32) CrabColor(Double dx, Double dy, Double r)
        {
            // Crab: carapace ellipse + two large claws on either side
            var rx = r * 0.58;
            var ry = r * 0.4;

            // Carapace body
            var norm = (dx * dx) / (rx * rx) + (dy * dy) / (ry * ry);
            if (norm < 1.0)
            {
                // Eyes: two small circles on top
                var eyeR = r * 0.08 * r * 0.08;
                var eye1 = (dx - rx * 0.7) * (dx - rx * 0.7) + (dy - ry * 0.88) * (dy - ry * 0.88);
                var eye2 = (dx - rx * 0.7) * (dx - rx * 0.7) + (dy + ry * 0.88) * (dy + ry * 0.88);
                if (eye1 < eyeR || eye2 < eyeR) return (10, 8, 8);
                var bright = 0.78 + 0.22 * (1.0 - Math.Sqrt(norm));
                return ((Int32)(205 * bright), (Int32)(82 * bright), (Int32)(22 * bright));
            }

            // Left and right claws: large ovals to the far sides (both ±Y)
            for (var sign = -1; sign <= 1; sign += 2)
            {
                // Both claws share the same X offset. Only Y changes sign, which mirrors the claws
                // across the body axis.
                var cx = dx - rx * 1.1;
                var cy = dy - sign * ry * 0.8;
                var clrx = r * 0.38;
                var clry = r * 0.2;
                if (cx * cx / (clrx * clrx) + cy * cy / (clry * clry) < 1.0)
                {
                    var bright = 0.7;
                    return ((Int32)(215 * bright), (Int32)(88 * bright), (Int32)(28 * bright));
                }
            }
            return (-1, -1, -1);
        }

        static (Int32, Int32, Int32) PufferfishColor(Double dx, Double dy, Double r)
        {
            // Pufferfish: round spiky body (zone 1) + radiating spine field (zone 2)
            var dist = Math.Sqrt(dx * dx + dy * dy);
            var bodyR = r * 0.7;

            // Body: clown-like round head with eyes
            if (dist < bodyR)
            {
                var eyeR = r * 0.11 * r * 0.11;
                var eye1 = (dx - bodyR * 0.52) * (dx - bodyR * 0.52) + (dy - bodyR * 0.38) * (dy - bodyR * 0.38);
                var eye2 = (dx - bodyR * 0.52) * (dx - bodyR * 0.52) + (dy + bodyR * 0.38) * (dy + bodyR * 0.38);
                if (eye1 < eyeR || eye2 < eyeR) return (8, 8, 8);
                var bright = 0.78 + 0.22 * (1.0 - dist / bodyR);
                return ((Int32)(245 * bright), (Int32)(192 * bright), (Int32)(58 * bright));
            }

            // Spines: fine radial spines around the silhouette
            if (dist > r) return (-1, -1, -1);
            var spPhase = (Math.Atan2(dy, dx) / (2 * Math.PI) * 14 % 1 + 1) % 1;
            var spDist = Math.Min(spPhase, 1 - spPhase) * 2;
            if (spDist < 0.2)
                return (225, 178, 48); // spine tip color

            return (-1, -1, -1);
        }

        static (Int32, Int32, Int32) LobsterColor(Double dx, Double dy, Double r)
        {
            // Lobster: segmented body ellipse + two large claws near front
            var rx = r * 1.0;
            var ry = r * 0.36;
            var bodyNorm = (dx * dx) / (rx * rx) + (dy * dy) / (ry * ry);

            // Segmented body with dark segment lines
            if (bodyNorm < 1.0)
            {
                // dx + rx is 0..2rx inside the body. Lines are drawn every half radius, within
                // 0.05rx of the middle of each segment. C# % keeps the sign of its left operand,
                // and that operand is non-negative here.
                var seg = Math.Abs((dx + rx) % (rx * 0.5) - rx * 0.25) < rx * 0.05;
                var bright = 0.8 + 0.2 * (1.0 - Math.Sqrt(bodyNorm));
                return seg ? ((Int32)(165 * bright), (Int32)(42 * bright), (Int32)(14 * bright))
                           : ((Int32)(215 * bright), (Int32)(55 * bright), (Int32)(18 * bright));
            }

            // Claws: oval to each side at front (+X end)
            for (var sign = -1; sign <= 1; sign += 2)
            {
                var cx = dx - rx * 0.9;
                var cy = dy - sign * ry * 1.05;
                var clrx = r * 0.42;
                var clry = r * 0.22;
                if (cx * cx / (clrx * clrx) + cy * cy / (clry * clry) < 1.0)
                    return (200, 50, 16);
            }

            // Antennae: short lines to the rear (-X) sides
            var antX = dx + rx * 0.9;
            // Antennae form a wedge that widens toward the rear, reaching a half-height of 1.45ry
            // at 0.48r behind x = -0.9rx.
            if (antX < 0 && antX > -r * 0.48 && Math.Abs(dy) < ry * 1.45 * (-antX / (r * 0.48)))
                return (195, 48, 15);

            return (-1, -1, -1);
        }

        static (Int32, Int32, Int32) MantaRayColor(Double dx, Double dy, Double r)
        {
            // Manta ray: large flat diamond with dark center and pale rim
            var rx = r * 0.4;
            var ry = r * 0.98;

            // Eyes: two dark round bumps near front
            for (var sign = -1; sign <= 1; sign += 2)
            {
                var ex = dx - rx * 0.85;
                var ey = dy - sign * r * 0.22;
                var er = r * 0.18;
                var erY = r * 0.1;
                if (ex * ex / (er * er) + ey * ey / (erY * erY) < 1.0)
                    return (32, 35, 40);
            }

            // Body diamond
            var norm = Math.Pow(Math.Abs(dx / rx), 1.5) + Math.Pow(Math.Abs(dy / ry), 0.7);
            if (norm >= 1.0) return (-1, -1, -1);

            // Cephalic fins (front corners)
            var cfY = r * 0.18;
            var cfOff = rx * 0.65;
            var cfR = r * 0.055 * (r * 0.055);
            if ((dx - cfOff) * (dx - cfOff) + (dy - cfY) * (dy - cfY) < cfR) return (8, 8, 8);
            if ((dx - cfOff) * (dx - cfOff) + (dy + cfY) * (dy + cfY) < cfR) return (8, 8, 8);

            var bright = 0.65 + 0.35 * (1.0 - norm);
            // Values of norm up to 0.72 are the dark centre. Beyond that, up to 1, is the pale
            // rim.
            return norm <= 0.72 ? ((Int32)(26 * bright), (Int32)(28 * bright), (Int32)(34 * bright))
                                : ((Int32)(155 * bright), (Int32)(160 * bright), (Int32)(165 * bright));
        }

        static (Int32, Int32, Int32) EelColor(Double dx, Double dy, Double r)
        {
            // Eel: long curved body, thickest in the middle and thin at both ends
            var eelLen   = r * 0.9;
            var amplitude = r * 0.4;

            // Curved body sampled along x position
            for (var t = 0; t <= 12; t++)
            {
                var prog = t / 12.0;
                var xpos = (prog * 2 - 1) * eelLen;
                var yoff = amplitude * Math.Sin(Math.PI * prog);
                var lx   = dx - xpos;
                var ly   = dy - yoff;
                var thiN = r * 0.13 * (1.0 - 0.45 * Math.Abs(prog * 2 - 1));
                if (lx * lx + ly * ly < thiN * thiN)
                {
                    var bright = 0.7 + 0.3 * (1.0 - Math.Abs(prog * 2 - 1));
                    return ((Int32)(82 * bright), (Int32)(128 * bright), (Int32)(56 * bright));
                }
            }
            return (-1, -1, -1);
        }

        // --- helpers ---
        private static Int32 Hash(Int32 n)
        {
            // Integer overflow wraps silently here, which the mixing relies on. The final mask
            // always gives a value of 0 or more, even for int.MinValue, where Abs throws.
            n = n ^ 61 ^ (n >> 16);
            n = n * 9;
            n = n ^ (n >> 4);
            n = n * 668265261;
            n = n ^ (n >> 15);
            return Math.Abs(n) & 0x7FFFFFFF;
        }
    }
}
