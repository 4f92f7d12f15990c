using System;
using System.IO;
using ComProject;

namespace ForestLib {
    /// <summary>
    /// Represent a tree in a lagerset
    /// </summary>
    public class Tree {
        int area;
        int number;
        int diameter;
        int rise;
        int recalcedRise;
        int simplified;
        int year; //Starts at year 1930!
        int month;
        int day;
        int hour;
        int minute;
        int second;
        int power;
        bool winter;

        /// <summary>
        /// Constructor for a tree, reads from a string array
        /// </summary>
        /// <param name="splitString">The string array containing tree values</param>
        public Tree(string[] splitString) {
            try {
                area = Convert.ToInt32(splitString[0]);
                number = Convert.ToInt32(splitString[1]);
                diameter = Convert.ToInt32(splitString[2]);
                rise = Convert.ToInt32(splitString[3]);
                year = Convert.ToInt32(splitString[4]);
                month = Convert.ToInt32(splitString[5]);
                day = Convert.ToInt32(splitString[6]);
                hour = Convert.ToInt32(splitString[7]);
                minute = Convert.ToInt32(splitString[8]);
                second = Convert.ToInt32(splitString[9]);
                power = Convert.ToInt32(splitString[10]);
                // Any value above zero counts as winter, but getStringList always writes back 1 or
                // 0.
                if (Convert.ToInt32(splitString[11]) > 0)
                    winter = true;
                else
                    winter = false;
                computeStandard();
            } catch (ArgumentOutOfRangeException a) {
                throw a;
            }
        }

        /// <summary>
        /// Constructor for a tree, communicates with the VM590 and reads the tree
        /// </summary>
        /// <param name="tree">The number of the tree</param>
        /// <param name="area">The number of the area</param>
        /// <param name="port">The port for communication with VM590</param>
        public Tree(int tree, int area, string port) {
            int checksum = 0;
            // The area goes in the top five bits of the address byte. Bits 1 and 0 carry tree bits
            // 9 and 8, and the low byte goes separately. Example: area 2, tree 300 gives top byte
            // 17 and low byte 44.
            byte topByte = (byte)area;
            //want 008ABLDD.
            //Area:
            topByte <<= 3;

            if (tree >= 512) {
                topByte |= 2;
                tree -= 512;
            }
            if (tree >= 256) {
                topByte |= 1;
                tree -= 256;
            }
            byte[] writeBytes = new byte[8];
            writeBytes[0] = 2;
            writeBytes[1] = 3;
            writeBytes[2] = 3;
            writeBytes[3] = 84;
            // The check byte is the XOR of the command byte and both address bytes.
            checksum ^= 84;
            checksum ^= topByte;
            checksum ^= tree;
            writeBytes[4] = topByte;
            writeBytes[5] = (byte)tree;
            writeBytes[6] = (byte)checksum;
            writeBytes[7] = 3;
            Communication c = new Communication(writeBytes, port);

            byte[] message = c.getMessage();
            if (message == null) {
                // A missing reply or a 21 in the first byte gives an all-zero tree, which
                // isNullTree reports and readAllTrees drops.
                createNullTree();
            } else if (message[0] == 21) {
                createNullTree();
            } else {
                // Order matters: parseCharArray sets power and winter, which computeStandard
                // reads.
                parseCharArray(message);

                computeStandard();
            }
        }

        /// <summary>
        /// Gets the number of the tree
        /// </summary>
        /// <returns>The treenumber</returns>
        public int getNumber() {
            return number;
        }

        /// <summary>
        /// Gets the recalced rise
        /// </summary>
        /// <returns>The recalced rise</returns>
        public int getRecalcedRise() {
            return recalcedRise;
        }

        /// <summary>
        /// Checks if this tree has a specific value of simplification.
        /// </summary>
        /// <param name="n">The value we want to check against</param>
        /// <returns>True if the tree has the value</returns>
        public bool hasSimplifiedValue(int n) {
            if (simplified == n)
                return true;
            return false;
        }

        /// <summary>
        /// Checks if this tree is a null-tree
        /// </summary>
        /// <returns>True if the tree is a null-tree</returns>
        public bool isNullTree() {
            // A tree counts as null only when both diameter and rise are zero, whatever its other
            // fields hold.
            if (diameter == 0 && rise == 0)
                return true;
            return false;
        }

        /// <summary>
        /// Creates a string array containing all values of the tree.
        /// </summary>
        /// <returns>The string array containingData</returns>
        public string[] getStringList() {
            string[] treeStrings = new string[12];
            treeStrings[0] = area.ToString();
            treeStrings[1] = number.ToString();
            treeStrings[2] = diameter.ToString();
            treeStrings[3] = rise.ToString();
            treeStrings[4] = year.ToString();
            treeStrings[5] = month.ToString();
            treeStrings[6] = day.ToString();
            treeStrings[7] = hour.ToString();
            treeStrings[8] = minute.ToString();
            treeStrings[9] = second.ToString();
            treeStrings[10] = power.ToString();
            if (winter)
                treeStrings[11] = "1";
            else
                treeStrings[11] = "0";
            return treeStrings;
        }

        /// <summary>
        /// Gets the value of the simplification.
        /// </summary>
        /// <returns>The value of the simplification</returns>
        public int getSimplified() {
            return simplified;
        }

        /// <summary>
        /// Computes the standard values for the tree.
        /// </summary>
        private void computeStandard() {
            int recalc = power;
            //1: 16*, 2: 4 *, 3: 1*
            if (recalc == 1)
                recalc = 16;
            else if (recalc == 2)
                recalc = 4;
            else if (recalc == 3)
                recalc = 1;
            // Multiplier 1, 2 and 3 map to 16, 4 and 1; any other power is used as the factor
            // itself, so power 0 zeroes the result. Example: rise 10, power 3, diameter 30 gives
            // 10*1*900/100 = 90.
            recalcedRise = rise * recalc * diameter * diameter;
            recalcedRise /= 100;
            if (winter)
                recalcedRise /= 2;


            // Grades run from 10 at or below 460 down to 0 at or above 2022. In between, each
            // 173.56 above 460 takes one step off, truncated: 1000 gives 10 - 3.11 = 6.
            if (recalcedRise <= 460)
                simplified = 10;
            else if (recalcedRise >= 2022)
                simplified = 0;
            else {
                float f = recalcedRise - 460;
                f /= 173.55556f;
                simplified = (int)(10f - f);
            }
        }

        /// <summary>
        /// Parses a byte array from VM590
        /// </summary>
        /// <param name="array">The byte array containing data.</param>
        private void parseCharArray(byte[] array) {
            byte tempByte = array[1];
            tempByte &= 0x04;
            if (tempByte > 0)
                winter = true;
            else
                winter = false;
            tempByte = array[1];
            // Bits 7 to 3 hold the area, bit 2 the winter flag, and bits 1 and 0 the high part of
            // the tree number.
            tempByte &= 0xf8;
            tempByte >>= 3;
            area = tempByte;
            tempByte = array[1];
            tempByte &= 3;
            if (tempByte == 3)
                number = 768;
            else if (tempByte == 2)
                number = 512;
            else if (tempByte == 1)
                number = 256;
            // The device reply counts from zero and the stored number from one. Example: high bits
            // 1 and low byte 43 give tree 300.
            number++;
            number += array[2];

            diameter = array[3];
            rise = array[4];
            // The device year is an offset from 1930.
            year = array[5] + 1930;
            month = array[6];
            day = array[7];
            hour = array[8];
            minute = array[9];
            tempByte = array[10];
            // The low six bits hold seconds and the top two hold the power setting.
            tempByte &= 0x3f;
            second = tempByte;
            tempByte = array[10];
            tempByte &= 0xc0;
            tempByte >>= 6;
            power = tempByte;
        }

        /// <summary>
        /// Prints data from tree to file.
        /// </summary>
        /// <param name="output">The output stream</param>
        public void saveToFile(Stream output) {
            StreamWriter sw = new StreamWriter(output);

            string myStr = null;
            string[] stringList = getStringList();
            // Fields are joined by ';' in getStringList order, which is the order the string
            // constructor reads back.
            for (int i = 0; i < stringList.Length - 1; i++) {
                myStr += stringList[i];
                myStr += ";";
            }
            myStr += stringList[11];
            sw.WriteLine(myStr);
            sw.Flush();
        }

        public void saveToExcel(Stream output) {
            StreamWriter sw = new StreamWriter(output);

            string myStr = null;
            string[] stringList = getStringList();
            int i = 0;
            while (i < 3) {
                myStr += stringList[i];
                myStr += ";";
                i++;
            }
            // The spreadsheet row holds area, number, diameter, grade, date, time and season. It
            // cannot be loaded back.
            myStr += simplified.ToString();
            DateTime dT = getDateObject();
            myStr += dT.ToString(";yyyy-MM-dd;HH:mm;");
            if (winter)
                myStr += "Winter";
            else
                myStr += "Not winter";
            sw.WriteLine(myStr);
            sw.Flush();
        }

        /// <summary>
        /// Checks if this tree is rotten or not.
        /// </summary>
        /// <returns>True if the tree IS rotten.</returns>
        public bool isRotten() {
            // Any grade above 0 counts as rot, including the top grade 10.
            if (simplified == 0)
                return false;
            return true;
        }

        private void createNullTree() {
            simplified = 0;
            winter = false;
            area = 0;
            number = 0;
            diameter = 0;
            rise = 0;
            year = 0;
            month = 0;
            day = 0;
            hour = 0;
            minute = 0;
            second = 0;
            power = 0;
        }

        /// <summary>
        /// Creates a date-object for this tree
        /// </summary>
        /// <returns>A valid DateTime object</returns>
        public DateTime getDateObject() {
            // Fields that form no valid date, such as those of a null tree, give DateTime tick 0
            // instead of throwing.
            try {
                return new DateTime(year, month, day, hour, minute, second);
            } catch (Exception) {
                return new DateTime(0);
            }
        }
    }
}
