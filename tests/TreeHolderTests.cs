/*
 * Checks TreeHolder and Area on a temporary ';' file of three trees, two in area 0 and one in area
 * 2, and Tree on single lines. The tests cover loading, saving back, the export text, counting and
 * walking an area's trees, and how the rise value turns into a grade.
 */
using System.IO;
using System.Text;
using ForestLib;
using Xunit;

namespace Tests {
    public class TreeHolderTests {
        const string trees = "0;1;30;10;2023;5;14;9;30;12;3;0\n0;2;40;20;2023;5;14;9;32;45;2;0\n"
            + "2;300;45;15;2024;1;20;13;4;50;1;1\n";

        static TreeHolder load() {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, trees);
            return new TreeHolder(file);
        }

        [Fact]
        public void loadPutsTreesInTheirAreasAndSaveWritesThemBack() {
            TreeHolder holder = load();
            Assert.Equal(2, holder.getArea(0).getTrees());
            Assert.Equal(300, holder.getArea(2).getTree(0).getNumber());
            MemoryStream output = new MemoryStream();
            holder.saveToFile(output);
            // The saved text matches the loaded file exactly, '\n' line ends included.
            Assert.Equal(trees, Encoding.UTF8.GetString(output.ToArray()));
        }

        [Fact]
        public void saveToExcelWritesGradeDateTimeAndSeason() {
            MemoryStream output = new MemoryStream();
            load().saveToExcel(output);
            // Year, month and day become 2023-05-14, hour and minute 13;4 become 13:04, and a last
            // field of 0 or 1 gives Not winter or Winter.
            Assert.Equal("0;1;30;10;2023-05-14;09:30;Not winter\n0;2;40;5;2023-05-14;09:32;Not winter\n"
                + "2;300;45;0;2024-01-20;13:04;Winter\n", Encoding.UTF8.GetString(output.ToArray()));
        }

        [Fact]
        public void areaCountsAndWalksItsTrees() {
            TreeHolder holder = load();
            Area a = holder.getArea(0);
            Assert.Equal(2, a.getTreesWithRot());
            Assert.Equal(0, holder.getArea(2).getTreesWithRot());
            Assert.Equal(1, a.countNumbers(10));
            Assert.Equal(1, a.countNumbers(5));
            // Asking past the last position gives null, as getNextTree does at the end until
            // resetCurrent.
            Assert.Null(a.getTree(2));
            Assert.Equal(1, a.getNextTree().getNumber());
            Assert.Equal(2, a.getNextTree().getNumber());
            Assert.Null(a.getNextTree());
            a.resetCurrent();
            Assert.Equal(1, a.getNextTree().getNumber());
            Assert.Equal("C", holder.getArea(2).ToString());
            Assert.False(holder.getArea(1).hasTrees());
        }

        /// <summary>
        /// Per the rows, power 3 keeps the rise, 2 multiplies it by 4 and 1 by 16 (10 → 160), and
        /// winter halves it (160 → 80); 460 still gives grade 10 and 461 gives 9, while 2021 gives
        /// 1 and 2022 gives 0.
        /// </summary>
        [Theory]
        [InlineData(460, 3, 0, 460, 10)]
        [InlineData(461, 3, 0, 461, 9)]
        [InlineData(2021, 3, 0, 2021, 1)]
        [InlineData(2022, 3, 0, 2022, 0)]
        [InlineData(10, 1, 0, 160, 10)]
        [InlineData(10, 2, 0, 40, 10)]
        [InlineData(10, 1, 1, 80, 10)]
        public void gradeFollowsPowerWinterAndEdges(int rise, int power, int winter, int recalced, int grade) {
            Tree t = new Tree(("0;1;10;" + rise + ";2023;5;14;9;30;12;" + power + ";" + winter).Split(';'));
            Assert.Equal(recalced, t.getRecalcedRise());
            Assert.Equal(grade, t.getSimplified());
        }
    }
}
