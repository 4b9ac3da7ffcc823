/*
 * Maps a fixture type to a fixture object. Generic gets the two-board variant; SigPCIe4Cem and
 * BitCemConnM8048A get the single CEM connector board.
 */
using System;

using TelbeRen.ValiFrame.SerialBusProducts.PCIeProduct;

namespace TelbeRen.ValiFrame.Instruments.PCIeConnectionSetups
{
    public static class AsicFixtureFactory
    {
        public static AsicFixtureCemConnector Get( PCIe4FixtureE fixtureType,
                                                   PCIeConnectionConfiguration config )
        {
            switch( fixtureType )
            {
                case PCIe4FixtureE.Generic:
                    return new AsicFixtureCemFixture( config );

                case PCIe4FixtureE.SigPCIe4Cem:
                case PCIe4FixtureE.BitCemConnM8048A:
                    return new AsicFixtureCemConnector( config );
            }

            // Reached for every fixture value not listed in the switch.
            throw new NotImplementedException();
        }
    }
}
