/*
 * Keeps particles in one singly linked list per layer and drives them each frame; particleList
 * holds each head. AddParticle appends at the tail and records the layer on the particle.
 * RemoveParticle unlinks by that layer, and Particle2D.Update calls it when a particle expires.
 * Layer arguments must lie in 0..layers-1.
 */
using UnityEngine;

public class ParticleManager2D {
	protected Particle2D[] particleList;
	
	protected int numLayers;
	
	public ParticleManager2D (int layers)
	{
		particleList = new Particle2D[layers];
		numLayers = layers;
	}
	
	public void RemoveParticle(Particle2D particle)
	{
		int layer = particle.Layer;
		
		// -1 means never added or already removed, so a repeated remove does nothing.
		if (layer < 0) return;
		
		particle.Layer = -1;
		
		//special case special case
		if (particleList[layer] == particle)
		{
			particleList[layer] = particle.Next;
			particle.Next = null;	
		}
		else
		{
			for (Particle2D check = particleList[layer] ; check.Next != null; check = check.Next)
			{
				if (check.Next == particle)
				{
					//delete
					check.Next = particle.Next;
					particle.Next = null;
					break;
				}
			}
		}
	}
	
	public void RemoveAllParticles()
	{
		for (int i = 0; i < numLayers; i++)
		{
			RemoveAllParticles(i); 	
		}
	}
	
	public void RemoveAllParticles(int layer)
	{
		// next is read first because RemoveParticle clears curr.Next; RemoveParticle leaves the UI
		// control alone, so it is removed here.
		for (Particle2D curr = particleList[layer], next = null; curr != null; curr = next)
		{
			next = curr.Next;
			UISystem.RemoveControl(curr.particleImage);
			RemoveParticle(curr);
		}
	}
	
	public void AddParticle(Particle2D particle, int layer)
	{
		//if empty just
		if (particleList[layer] == null)
		{
			particleList[layer] = particle;	
		}
		else
		{
			Particle2D check = particleList[layer];
			// The empty loop walks to the tail, so adding costs one step per particle already in
			// the layer.
			for ( ; check.Next != null; check = check.Next){}
			
			check.Next  = particle;
		}
		
		particle.Layer = layer;
		
	}
	
	public void UpdateAllParticles(float elapsed)
	{
		for (int i = 0; i < numLayers; i++)
		{
			UpdateParticles(i, elapsed); 	
		}
	}
	
	public void UpdateParticles(int layer, float elapsed)
	{
		for (Particle2D curr = particleList[layer], next = null; curr != null; curr = next)
		{
			// next is read first because Update may unlink curr and clear its Next.
			next = curr.Next;
			curr.Update(elapsed);
		}
	}
}
