// The value/text list classes under the names other versions of the code give them.
global using ValueStringDrop = ProcessorLib.GenericCrossoverList;
global using CrossoverStringList = ProcessorLib.GenericCrossoverList;
global using StringStrings = ProcessorLib.GenericCrossoverList;
global using ENUMORDER = ProcessorLib.GenericSubOrderList;
global using HpStrings = ProcessorLib.GenericSubOrderList;
global using SubHpOrderList = ProcessorLib.GenericSubOrderList;
global using SpkrHpOrderList = ProcessorLib.GenericSpkrOrderList;
