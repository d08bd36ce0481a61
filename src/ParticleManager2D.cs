using UnityEngine;

public class ParticleManager2D {
	protected Particle2D[] particleList;
	
	protected int numLayers;
	
	public ParticleManager2D (int layers)
	{
		particleList = new Particle2D[layers];
		numLayers = layers;
	}
	
	public void RemoveParticle(Particle2D but)
	{
		int layer = but.Layer;
		
		if (layer < 0) return;
		
		but.Layer = -1;
		
		//special case special case
		if (particleList[layer] == but)
		{
			particleList[layer] = but.Next;
			but.Next = null;	
		}
		else
		{
			for (Particle2D check = particleList[layer] ; check.Next != null; check = check.Next)
			{
				if (check.Next == but)
				{
					//delete
					check.Next = but.Next;
					but.Next = null;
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
		for (Particle2D curr = particleList[layer], next = null; curr != null; curr = next)
		{
			next = curr.Next;
			UISystem.RemoveControl(curr.particleImage);
			RemoveParticle(curr);
		}
	}
	
	public void AddParticle(Particle2D but, int layer)
	{
		//if empty just
		if (particleList[layer] == null)
		{
			particleList[layer] = but;	
		}
		else
		{
			Particle2D check = particleList[layer];
			for ( ; check.Next != null; check = check.Next){}
			
			check.Next  = but;
		}
		
		but.Layer = layer;
		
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
			next = curr.Next;
			curr.Update(elapsed);
		}
	}
}
