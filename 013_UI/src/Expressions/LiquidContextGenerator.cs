/*
 * Supplies ready-made sample objects for Liquid templates. GetExample parses the requested kind,
 * falling back to Drill, and picks an example set by expression context. The R41 set is built once
 * in a static constructor as five ContextR41 objects sharing one ResultOptimizerPart. Each holds a
 * tool with an operation, or an operation collection, and most also have Previous and Next
 * neighbours. The same instances are returned by reference on every request.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using Sydevan.CAM.Common.Entities.InputOpti;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.Expressions.Engines.LiquidParser.Entities;
using Sydevan.CAM.Generic.Common.Context;
using Sydevan.CAM.R41.Entities.R41;
using Sydevan.TypeScriptConverter;
using Sydevan.XML;
using Serilog;
using ContextLiquid = UI.Expressions.ContextLiquid;

namespace UI.Expressions
{
    static class LiquidContextGenerator
    {
        /// <summary>
        /// Parsing ignores case, so "groove" becomes Groove. Any kind TryParse rejects, including
        /// null, becomes Drill. Contexts other than R41 and ASF_TS throw NotImplementedException
        /// instead of returning null.
        /// </summary>
        public static ILiquidSolvable GetExample(string definitionPartDrawType, ExpressionEditorEnt.ExpressionContext context)
        {
            if (!Enum.TryParse<LiquidContextType>(definitionPartDrawType, true, out var differentParsed))
                differentParsed = LiquidContextType.Drill;

            switch (context)
            {
                case ExpressionEditorEnt.ExpressionContext.R41:
                    return ContextR41Examples.GetExample(differentParsed);
                // ASF_TS requests go to the ASF example set with the same parsed kind.
                case ExpressionEditorEnt.ExpressionContext.ASF_TS:
                    return ContextASFExamples.GetExample(differentParsed);
                default:
                    throw new NotImplementedException($"Context {context} is not implemented for liquid");

            }

        }
    }

    static class ContextR41Examples
    {
        #region Context R41 Examples

        /// <summary>
        /// Examples are created once per process and handed out as shared instances, so a caller
        /// that changes one changes it for every later request.
        /// </summary>
        private static ContextR41 exampleContextDrill;

        private static ContextR41 exampleContextGroove;

        private static ContextR41 exampleContextLabel;

        private static ContextR41 exampleContextCollectionLabels;

        private static ContextR41 exampleContextGeometryCollection;

        static ContextR41Examples()
        {
            // This single part object is shared by every example and every neighbouring context.
            ResultOptimizerPart finalObject = new ResultOptimizerPart();
            finalObject.getBaseObject();
            // Drill example: the current drill is at X 12, Y 13 with radius 6. It is preceded by a
            // drill at 36,13 and followed by one at 12,45, all using identical diameter-12 drill
            // tool settings. Coordinates are given as strings.
            ContextR41 contextDrill = new ContextR41(finalObject)
            {
            Tool =new Sydevan.CAM.Common.Entities.Tooling.DrillTool()
            {
                Diameter = 12,
                IdOnMachine = "hello",
                DrillFeed = 1000,
            },
                Operation = new OperationDefinitionR41()
                {
                    FUNCTNAME = "DRILL",
                    X = "12",
                    Y = "13",
                    RADIUS = "6"

                },
                Previous = new ContextR41(finalObject)
                {
            Tool =new Sydevan.CAM.Common.Entities.Tooling.DrillTool()
            {
                Diameter = 12,
                IdOnMachine = "hello",
                DrillFeed = 1000,
            },
                    Operation = new OperationDefinitionR41()
                    {
                        FUNCTNAME = "DRILL",
                        X = "36",
                        Y = "13",
                        RADIUS = "6"

                    },
                },
                Next = new ContextR41(finalObject)
                {
            Tool =new Sydevan.CAM.Common.Entities.Tooling.DrillTool()
            {
                Diameter = 12,
                IdOnMachine = "hello",
                DrillFeed = 1000,
            },
                    Operation = new OperationDefinitionR41()
                    {
                        FUNCTNAME = "DRILL",
                        X = "12",
                        Y = "45",
                        RADIUS = "6"

                    },
                },
            };
            exampleContextDrill = contextDrill;
      
            // The groove example uses a saw tool with MachiningFeed instead of DrillFeed, and
            // LENGTH and WIDTH instead of RADIUS. Its neighbours are the same two drills as in the
            // drill example.
            ContextR41 contextGroove = new ContextR41(finalObject)
            {
            Tool=new Sydevan.CAM.Common.Entities.Tooling.SawTool()
            {
                Diameter = 12,
                IdOnMachine = "hello",
                MachiningFeed = 1000,
            },
                Operation = new OperationDefinitionR41()
                {
                    FUNCTNAME = "GROOVE",
                    X = "12",
                    Y = "13",
                    LENGTH = "100",
                    WIDTH = "12"
                },
                Previous = new ContextR41(finalObject)
                {
            Tool =new Sydevan.CAM.Common.Entities.Tooling.DrillTool()
            {
                Diameter = 12,
                IdOnMachine = "hello",
                DrillFeed = 1000,
            },
                    Operation = new OperationDefinitionR41()
                    {
                        FUNCTNAME = "DRILL",
                        X = "36",
                        Y = "13",
                        RADIUS = "6"

                    },
                },
                Next = new ContextR41(finalObject)
                {
            Tool =new Sydevan.CAM.Common.Entities.Tooling.DrillTool()
            {
                Diameter = 12,
                IdOnMachine = "hello",
                DrillFeed = 1000,
            },
                    Operation = new OperationDefinitionR41()
                    {
                        FUNCTNAME = "DRILL",
                        X = "12",
                        Y = "45",
                        RADIUS = "6"

                    },
                },
            };
            exampleContextGroove = contextGroove;


            // The label example follows the groove one, with a saw tool and a 150 by 100 operation
            // at 12,13.
            ContextR41 contextLabel = new ContextR41(finalObject)
            {
            Tool=new Sydevan.CAM.Common.Entities.Tooling.SawTool()
            {
                Diameter = 12,
                IdOnMachine = "hello",
                MachiningFeed = 1000,
            },
                Operation = new OperationDefinitionR41()
                {
                    FUNCTNAME = "LABEL",
                    X = "12",
                    Y = "13",
                    LENGTH = "150",
                    WIDTH = "100"
                },
                Previous = new ContextR41(finalObject)
                {
            Tool =new Sydevan.CAM.Common.Entities.Tooling.DrillTool()
            {
                Diameter = 12,
                IdOnMachine = "hello",
                DrillFeed = 1000,
            },
                    Operation = new OperationDefinitionR41()
                    {
                        FUNCTNAME = "DRILL",
                        X = "36",
                        Y = "13",
                        RADIUS = "6"

                    },
                },
                Next = new ContextR41(finalObject)
                {
            Tool =new Sydevan.CAM.Common.Entities.Tooling.DrillTool()
            {
                Diameter = 12,
                IdOnMachine = "hello",
                DrillFeed = 1000,
            },
                    Operation = new OperationDefinitionR41()
                    {
                        FUNCTNAME = "DRILL",
                        X = "12",
                        Y = "45",
                        RADIUS = "6"

                    },
                },
            };
            exampleContextLabel = contextLabel;


            // The collection example has no tool, single operation or neighbours. Its first label
            // sets no LENGTH or WIDTH, so templates see those unset, while the other three labels
            // are 50 by 25.
            exampleContextCollectionLabels = new ContextR41(finalObject)
            {
                Collection = new List<OperationDefinitionR41>()
                {
                    new OperationDefinitionR41()
                    {
                        FUNCTNAME = "LABEL",
                        X = "12",
                        Y = "13",
                    },
                    new OperationDefinitionR41()
                    {
                        FUNCTNAME = "LABEL",
                        X = "100",
                        Y = "0",
                        LENGTH = "50",
                        WIDTH = "25"
                    },
                    new OperationDefinitionR41()
                    {
                        FUNCTNAME = "LABEL",
                        X = "150",
                        Y = "200",
                        LENGTH = "50",
                        WIDTH = "25"
                    },
                    new OperationDefinitionR41()
                    {
                        FUNCTNAME = "LABEL",
                        X = "500",
                        Y = "200",
                        LENGTH = "50",
                        WIDTH = "25"
                    }, 
                },
            };
            
            
            // Milling example with a milling tool and a four-segment path. Taking LENGTH and WIDTH
            // as X and Y offsets, each segment starts where the previous one ends. The path runs
            // from 0,0 to 100,0, then to 100,100, then along an arc of radius 25 around 75,100 to
            // 50,100, then back to 0,0. CenterX and CenterY are numbers, unlike the string fields.
            ContextR41 contextGeometryCollection = new ContextR41(finalObject)
            {
            Tool=new Sydevan.CAM.Common.Entities.Tooling.MillingTool()
            {
                Diameter = 12,
                IdOnMachine = "hello",
                MachiningFeed = 1000,
            },
                Collection = new List<OperationDefinitionR41>()
                {
                    new OperationDefinitionR41()
                    {
                        FUNCTNAME = "LINE",
                        X = "0",
                        Y = "0",
                        LENGTH= "100",
                        WIDTH = "0"
                    },
                    new OperationDefinitionR41()
                    {
                        FUNCTNAME = "LINE",
                        X = "100",
                        Y = "0",
                        LENGTH= "0",
                        WIDTH = "100"
                    },
                    new OperationDefinitionR41()
                    {
                        FUNCTNAME = "ARC",
                        X = "100",
                        Y = "100",
                        LENGTH= "-50",
                        WIDTH = "0",
                        RADIUS ="25",
                        CenterX = 75,
                        CenterY = 100
                    },
                    new OperationDefinitionR41()
                    {
                        FUNCTNAME = "LINE",
                        X = "50",
                        Y = "100",
                        LENGTH= "-50",
                        WIDTH = "-100",
                    }, 
                },
                Previous = new ContextR41(finalObject)
                {
            Tool =new Sydevan.CAM.Common.Entities.Tooling.DrillTool()
            {
                Diameter = 12,
                IdOnMachine = "hello",
                DrillFeed = 1000,
            },
                    Operation = new OperationDefinitionR41()
                    {
                        FUNCTNAME = "DRILL",
                        X = "36",
                        Y = "13",
                        RADIUS = "6"

                    },
                },
                Next = new ContextR41(finalObject)
                {
            Tool =new Sydevan.CAM.Common.Entities.Tooling.DrillTool()
            {
                Diameter = 12,
                IdOnMachine = "hello",
                DrillFeed = 1000,
            },
                    Operation = new OperationDefinitionR41()
                    {
                        FUNCTNAME = "DRILL",
                        X = "12",
                        Y = "45",
                        RADIUS = "6"

                    },
                },
            };
            exampleContextGeometryCollection = contextGeometryCollection;

        }
        #endregion
        
        /// <summary>
        /// Maps five kinds to their prebuilt objects. Any other kind logs a Serilog warning and
        /// returns the drill example, so callers always get one of the five prebuilt objects.
        /// </summary>
        public static ILiquidSolvable GetExample(LiquidContextType definitionPartDrawType)
        {
            switch (definitionPartDrawType)
            {
                case LiquidContextType.Drill:
                    return exampleContextDrill;
                case LiquidContextType.Groove:
                    return exampleContextGroove;
                case LiquidContextType.Label:
                    return exampleContextLabel;
                case LiquidContextType.CollectionLabel:
                    return exampleContextCollectionLabels;
                case LiquidContextType.Milling:
                    return exampleContextGeometryCollection;
                default:
                    Log.Warning($"No matching example found for LiquidContextType {definitionPartDrawType}, returning Drill example by default");
                    return exampleContextDrill;
            }
        }
    }
}
