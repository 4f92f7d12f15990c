using System;
using System.IO;
using ForestLib;
using SpecialForm;

namespace Example {
    /// <summary>
    /// Reads every area from the VM590 on a port, saves the trees and prints a summary of each
    /// area with trees. Usage: Example.exe PORT OUTPUTFILE
    /// </summary>
    class Program {
        static void Main(string[] args) {
            ProgressBarForm progressBar = new ProgressBarForm();
            progressBar.Show();
            TreeHolder read = new TreeHolder(progressBar, args[0]);
            read.readAllAreas();
            progressBar.Close();

            using (FileStream output = File.Create(args[1]))
                read.saveToFile(output);
            using (FileStream output = File.Create(args[1] + ".excel.txt"))
                read.saveToExcel(output);

            TreeHolder holder = new TreeHolder(args[1]);
            for (int i = 0; i < 26; i++) {
                Area a = holder.getArea(i);
                if (!a.hasTrees())
                    continue;
                Console.Write("{0}: {1} trees, {2} with rot, grades", a, a.getTrees(), a.getTreesWithRot());
                for (int g = 0; g <= 10; g++)
                    Console.Write(" {0}:{1}", g, a.countNumbers(g));
                Console.WriteLine();
            }
        }
    }
}
